// Stand-in for the Intek.PcPosLibrary SDK (Parsian/Eghtesad Novin PC-POS) and its terminal:
// send_transaction answers on a worker thread through GetResponse with a frame of fields (two-letter
// type, three-digit length, data) built from the amount; an amount above the card's balance is
// declined (RS 51). Over LAN a terminal is found only at a loopback address, else a SocketException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Intek.PcPosLibrary
{
    public class PCPOS
    {
        public enum cnType { Serial, lan }
        public delegate void ResponseEventHandler(string res);
        public event ResponseEventHandler GetResponse;

        public cnType ConnectionType { get; set; }
        public string Amount { get; set; }
        public string Ip { get; set; }
        public int Port { get; set; }
        public string ComPort { get; set; }
        public int baudRate { get; set; }
        public PosResponse Response { get; } = new PosResponse();

        void Connect()
        {
            if (ConnectionType == cnType.lan && !IPAddress.IsLoopback(IPAddress.Parse(Ip)))
                throw new SocketException((int)SocketError.HostUnreachable);
        }

        public void send_transaction()
        {
            Connect();
            bool approved = decimal.Parse(Amount, CultureInfo.InvariantCulture) <= 1000000000;
            string no = (DateTime.Now.Ticks % 1000000).ToString("D6");
            string frame = "PC000" + Field("RS", approved ? "00" : "51") + Field("AM", Amount) + Field("PN", "622106******5512") +
                Field("TI", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")) + (approved ? Field("RN", "7312" + no + "00") : "") +
                Field("TR", no) + Field("TM", "98012765") + Field("SR", "IK-" + Port);
            Task.Run(() => GetResponse?.Invoke(frame));
        }

        public void send_transaction_Trx_Cancel()
        {
            Connect();
        }

        static string Field(string type, string data)
        {
            return type + data.Length.ToString("D3") + data;
        }
    }

    public class PosResponse
    {
        /// Turns the terminal's frame into one "XX= value" line per field.
        public string GetParsedResp(string res)
        {
            var lines = new List<string>();
            for (int i = 5; i + 5 <= res.Length;)
            {
                int len = int.Parse(res.Substring(i + 2, 3));
                lines.Add(res.Substring(i, 2) + "= " + res.Substring(i + 5, len));
                i += 5 + len;
            }
            return string.Join("\r\n", lines);
        }
    }
}
