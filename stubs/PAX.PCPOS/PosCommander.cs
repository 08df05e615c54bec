// Stand-in for the PAX.PCPOS SDK (Shahr PC-POS) and its terminal: Purchase answers at once from the
// amount. Init finds a terminal only on a serial port or at a loopback address; an amount above the
// card's balance gets the host's response code 51.
using System;
using System.Globalization;
using System.Net;

namespace PAX.PCPOS
{
    public class TransactionInfo
    {
        public string ResponseCode { get; set; }
        public string Amount { get; set; }
        public string PAN { get; set; }
        public string DateTime { get; set; }
        public string RRN { get; set; }
        public string Stan { get; set; }
    }

    public class PosInformation
    {
        public string TerminalId { get; set; }
    }

    public class Response
    {
        public bool Success { get; set; }
        public int ErrorCode { get; set; }
        public TransactionInfo TransactionInfo { get; set; }
        public PosInformation PosInformation { get; set; }
    }

    public class PosCommander
    {
        public static PosCommander Instance { get; } = new PosCommander();

        public bool Init(IPAddress ip, int timeout)
        {
            return IPAddress.IsLoopback(ip);
        }

        public bool Init(string portName, string baudRate, int timeout)
        {
            return true;
        }

        public Response Purchase(string invoiceNumber, string amount, bool printReceipt, string payerId, string merchantMessage, string additionalData)
        {
            DateTime now = System.DateTime.Now;
            var pc = new PersianCalendar();
            bool approved = decimal.Parse(amount, CultureInfo.InvariantCulture) <= 1000000000;
            return new Response
            {
                Success = true,
                TransactionInfo = new TransactionInfo
                {
                    ResponseCode = approved ? "00" : "51",
                    Amount = amount,
                    PAN = "504706******3310",
                    DateTime = string.Format("{0:0000}{1:00}{2:00}{3:HHmmss}", pc.GetYear(now), pc.GetMonth(now), pc.GetDayOfMonth(now), now),
                    RRN = approved ? (now.Ticks % 1000000000000).ToString("D12") : "",
                    Stan = (now.Ticks % 1000000).ToString("D6"),
                },
                PosInformation = new PosInformation { TerminalId = "33104420" },
            };
        }
    }
}
