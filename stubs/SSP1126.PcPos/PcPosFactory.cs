// Stand-in for the SSP1126.PcPos SDK (Saman/Ayandeh PC-POS) and its terminal: a purchase is answered
// on a worker thread through PosResultReceived, from the amount and link given. A terminal is found
// only on a serial port or a loopback address; an amount above the card's balance is declined (51).
using System;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using SSP1126.PcPos.Enums;
using SSP1126.PcPos.Infrastructure;

namespace SSP1126.PcPos.Infrastructure
{
    public delegate void SSPPosResultReceivedDelegate(PosResult posResult);
    public delegate void SSPCardSwipedDelegate(PosResult posResult);
    public enum ResponseLanguage { EN, Farsi }
    public enum AsyncType { WithResonse, Completed }

    public class PosResult
    {
        public string ResponseCode { get; set; }
        public string ResponseDescription { get; set; }
        public string ReqAmount { get; set; }
        public string PaidAmount { get; set; }
        public string CardNumberMask { get; set; }
        public string TxnDate { get; set; }
        public string RRN { get; set; }
        public string TraceNumber { get; set; }
        public string TerminalId { get; set; }
    }
}

namespace SSP1126.PcPos.Enums
{
    public enum TransactionType { Purchase }
}

namespace SSP1126.PcPos.Core
{
    static class Terminal
    {
        internal static PosResult Purchase(string lanIp, string amount, ResponseLanguage language)
        {
            bool farsi = language == ResponseLanguage.Farsi;
            var result = new PosResult { ReqAmount = amount, TerminalId = "21004512", TxnDate = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") };
            if (lanIp != null && !IPAddress.IsLoopback(IPAddress.Parse(lanIp)))
            {
                result.ResponseCode = "-1";
                result.ResponseDescription = farsi ? "ارتباط با پایانه برقرار نشد" : "Connection to POS failed";
            }
            else if (decimal.Parse(amount, CultureInfo.InvariantCulture) > 1000000000)
            {
                result.ResponseCode = "51";
                result.ResponseDescription = farsi ? "موجودی کافی نیست" : "Insufficient funds";
            }
            else
            {
                result.ResponseCode = "00";
                result.ResponseDescription = farsi ? "تراکنش موفق" : "Approved";
                result.PaidAmount = amount;
                result.CardNumberMask = "621986******7730";
                result.RRN = (DateTime.Now.Ticks % 1000000000000).ToString("D12");
                result.TraceNumber = (DateTime.Now.Ticks % 1000000).ToString("D6");
            }
            return result;
        }
    }
}

namespace SSP1126.PcPos.BaseClasses
{
    public class PcPosFactory : IDisposable
    {
        string lanIp;
        ResponseLanguage language;

        public event SSPPosResultReceivedDelegate PosResultReceived;
        public event SSPCardSwipedDelegate CardSwiped;

        public void SetLan(string ip, int port) { lanIp = ip; }
        public void SetCom(string portName) { lanIp = null; }
        public void Initialization(ResponseLanguage language, int timeout, AsyncType asyncType) { this.language = language; }
        public TransactionType GetTransactionType() { return TransactionType.Purchase; }

        public void PcStarterPurchase(string amount, string payerId, string additionalData, string billId = null, string a = null, string b = null, string c = null, int d = -1, string e = null, int f = -1)
        {
            Task.Run(() =>
            {
                PosResult result = Core.Terminal.Purchase(lanIp, amount, language);
                CardSwiped?.Invoke(result);
                PosResultReceived?.Invoke(result);
            });
        }

        public void Dispose() { }
    }
}
