// Stand-in for the PosInterface SDK (Keshavarzi PC-POS) and its terminal: DoASyncPayment answers on a
// worker thread through the handler's OnTransactionDone, then OnFinish, from the amount and the link.
// An amount above the card's balance is declined (51); over LAN a terminal is found only at a
// loopback address.
using System;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;

namespace PosInterface
{
    public interface ITransactionDoneHandler
    {
        void OnTransactionDone(TransactionResult result);
        void OnFinish(string message);
    }

    public class TransactionResult
    {
        public int ErrorCode { get; set; }
        public string ErrorMsg { get; set; }
        public string PaymentAmount { get; set; }
        public string CardNumber { get; set; }
        public string DateTime { get; set; }
        public string RRN { get; set; }
        public string Stan { get; set; }
        public string TerminalId { get; set; }
    }

    public class PCPos
    {
        bool reachable;

        public void InitLAN(string ip, int port)
        {
            reachable = IPAddress.IsLoopback(IPAddress.Parse(ip));
        }

        public void InitSerial(string portName, int baudRate)
        {
            reachable = true;
        }

        public void DoASyncPayment(string amount, string payerId, string additionalData, DateTime time, ITransactionDoneHandler handler)
        {
            var result = new TransactionResult { PaymentAmount = amount };
            if (!reachable)
            {
                result.ErrorCode = -1;
                result.ErrorMsg = "ارتباط با دستگاه برقرار نشد";
            }
            else if (decimal.Parse(amount, CultureInfo.InvariantCulture) > 1000000000)
            {
                result.ErrorCode = 51;
                result.ErrorMsg = "موجودی کافی نیست";
            }
            else
            {
                result.CardNumber = "603770******9051";
                result.DateTime = time.ToString("yyyy/MM/dd HH:mm:ss");
                result.RRN = (time.Ticks % 1000000000000).ToString("D12");
                result.Stan = (time.Ticks % 1000000).ToString("D6");
                result.TerminalId = "52007719";
            }
            Task.Run(() =>
            {
                handler.OnTransactionDone(result);
                handler.OnFinish(result.ErrorCode == 0 ? "Done" : result.ErrorMsg);
            });
        }
    }
}
