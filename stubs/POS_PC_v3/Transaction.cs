// Stand-in for Bamad's POS_PC_v3 library (Mellat PC-POS) and its terminal: Debits_Goods_And_Service
// answers at once from the amount and the connection given. Return code 100 approves; an amount above
// the card's balance gives 109; over TCP/IP a terminal is found only at a loopback address, else 111.
using System;
using System.Globalization;
using System.Net;
using Bamad.PosPcLib;

namespace Bamad.PosPcLib
{
    public class Result
    {
        public int ReturnCode { get; set; }
        public string TotalAmount { get; set; }
        public string PAN { get; set; }
        public string TransactionDate { get; set; }
        public string TransactionTime { get; set; }
        public string SerialTransaction { get; set; }
        public string TraceNumber { get; set; }
        public string TerminalNo { get; set; }
    }
}

namespace POS_PC_v3
{
    public class Transaction
    {
        public class Connection
        {
            public string CommunicationType { get; set; }
            public string POS_IP { get; set; }
            public int POS_PORTtcp { get; set; }
            public string PC_PORT_Name { get; set; }
            public int PC_PORT_BaudRate { get; set; }
            public int PC_PORT_ReadTimeout { get; set; }
        }

        readonly Connection connection;

        public Transaction(Connection connection)
        {
            this.connection = connection;
        }

        public Result Debits_Goods_And_Service(string count, string amount, string payerId, string accountId, string additionalData)
        {
            if (connection.CommunicationType == "TCP/IP" && !IPAddress.IsLoopback(IPAddress.Parse(connection.POS_IP)))
                return new Result { ReturnCode = 111 };
            if (decimal.Parse(amount, CultureInfo.InvariantCulture) > 1000000000)
                return new Result { ReturnCode = 109 };
            DateTime now = DateTime.Now;
            return new Result
            {
                ReturnCode = 100,
                TotalAmount = amount,
                PAN = "610433",
                TransactionDate = now.ToString("yyyy/MM/dd"),
                TransactionTime = now.ToString("HH:mm:ss"),
                SerialTransaction = "000" + (now.Ticks % 1000000000).ToString("D9"),
                TraceNumber = "00" + (now.Ticks % 1000000).ToString("D6"),
                TerminalNo = "00041277",
            };
        }
    }
}
