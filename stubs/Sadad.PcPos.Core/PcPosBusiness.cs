// Stand-in for Sadad.PcPos.Core (Melli PC-POS) and its terminal: AsyncSaleTransaction answers on a
// worker thread through OnSaleResult, from the amount and the connection set. An amount above the
// card's balance is declined (51); over LAN a terminal is found only at a loopback address.
using System;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;

namespace Sadad.PcPos.Core
{
    public enum PcPosConnectionType { Lan, Com }

    public class PosResult
    {
        public string ResponseCode { get; set; }
        public string ResponseCodeMessage { get; set; }
        public string PcPosStatus { get; set; }
        public string Amount { get; set; }
        public string CardNo { get; set; }
        public string TransactionDate { get; set; }
        public string TransactionTime { get; set; }
        public string Rrn { get; set; }
        public string TransactionNo { get; set; }
        public string TerminalId { get; set; }
    }

    public class PcPosDiscovery
    {
    }

    public class PcPosBusiness
    {
        public event EventHandler<PosResult> OnSaleResult;

        public string Amount { get; set; }
        public int[] RetryTimeOut { get; set; }
        public int[] ResponseTimeOut { get; set; }
        public string Ip { get; set; }
        public int Port { get; set; }
        public string ComPortName { get; set; }
        public PcPosConnectionType ConnectionType { get; set; }

        public void ClearAmount() { Amount = null; }
        public void ClearBillInfo() { }
        public void ClearCardInfo() { }
        public void ClearMultiMerchantsData() { }
        public void ClearMultiSaleId() { }
        public void ClearOrderId() { }
        public void ClearSaleId() { }
        public void AbortPcPosOperation() { }

        public void AsyncSaleTransaction()
        {
            var result = new PosResult { Amount = Amount, TerminalId = "13008842", PcPosStatus = "" };
            DateTime now = DateTime.Now;
            if (ConnectionType == PcPosConnectionType.Lan && !IPAddress.IsLoopback(IPAddress.Parse(Ip)))
            {
                result.ResponseCode = "";
                result.PcPosStatus = "Connection to PcPos failed";
            }
            else if (decimal.Parse(Amount, CultureInfo.InvariantCulture) > 1000000000)
            {
                result.ResponseCode = "51";
                result.ResponseCodeMessage = "موجودی کافی نیست";
            }
            else
            {
                result.ResponseCode = "00";
                result.CardNo = "603799******2284";
                result.TransactionDate = now.ToString("yyyy/MM/dd");
                result.TransactionTime = now.ToString("HH:mm:ss");
                result.Rrn = (now.Ticks % 1000000000000).ToString("D12");
                result.TransactionNo = (now.Ticks % 1000000).ToString("D6");
            }
            Task.Run(() => OnSaleResult?.Invoke(this, result));
        }
    }
}
