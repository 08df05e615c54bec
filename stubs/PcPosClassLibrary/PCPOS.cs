// Stand-in for PcPosClassLibrary (Pasargad/Saderat PC-POS) and its terminal: Sale answers on a worker
// thread through DataRecieved, from the amount and the link given. An amount above the card's
// balance is declined (51); over LAN a terminal is found only at a loopback address, else 133.
using System;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;

namespace PcPosClassLibrary
{
    public delegate void DataRecievedEventHandler(object sender, DataRecievedArgs e);

    public class DataRecievedArgs : EventArgs
    {
        public RecievedData recievedData { get; set; }
    }

    public class RecievedData
    {
        public bool HasError { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public string ReferenceNumber { get; set; }
        public string Amount { get; set; }
        public string CardNumber { get; set; }
        public string JalaliDate { get; set; }
        public string Stan { get; set; }
        public string TerminalCode { get; set; }
    }

    public class PCPOS
    {
        readonly bool reachable;

        public event DataRecievedEventHandler DataRecieved;

        public PCPOS(int port, string ip)
        {
            reachable = IPAddress.IsLoopback(IPAddress.Parse(ip));
        }

        public PCPOS(string portName)
        {
            reachable = true;
        }

        public void Sale(long amount)
        {
            var data = new RecievedData { ReferenceNumber = "" };
            if (!reachable)
            {
                data.HasError = true;
                data.ErrorCode = 133;
                data.ErrorMessage = "Connection failed";
            }
            else if (amount > 1000000000)
            {
                data.HasError = true;
                data.ErrorCode = 51;
                data.ErrorMessage = "Insufficient funds";
            }
            else
            {
                DateTime now = DateTime.Now;
                var pc = new PersianCalendar();
                data.Amount = amount.ToString(CultureInfo.InvariantCulture);
                data.CardNumber = "502229";
                data.JalaliDate = string.Format("{0:0000}/{1:00}/{2:00} {3:HH:mm:ss}", pc.GetYear(now), pc.GetMonth(now), pc.GetDayOfMonth(now), now);
                data.ReferenceNumber = (now.Ticks % 1000000000000).ToString("D12");
                data.Stan = (now.Ticks % 1000000).ToString("D6");
                data.TerminalCode = "61002938";
            }
            Task.Run(() => DataRecieved?.Invoke(this, new DataRecievedArgs { recievedData = data }));
        }

        public void Finish() { }
        public void Close() { }
    }
}
