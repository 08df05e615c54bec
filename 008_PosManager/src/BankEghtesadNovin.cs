/*
 * Connects a terminal driven through the PCPOS object, over LAN or serial, to IPos. PurchaseAsync
 * lets Initialize apply the connection settings and subscribe ResponseReady, then sends the
 * amount. The reply arrives through GetResponse, where ResponseReady parses it into a Response,
 * clears initialized and raises ResponseEvent. Because the flag is cleared after every reply, each
 * purchase reapplies the connection settings.
 */
using System;
using Intek.PcPosLibrary;
using System.Net.Sockets;

namespace PosManager
{
	public class BankEghtesadNovin : IPos
	{
		private bool initialized = false;
		string IP;
		int PortNum;
		string PortName;
		bool isLanConnection;
		PCPOS pos;

		public event ResponseEventDelegate ResponseEvent;
		int BaudRate;

		public BankEghtesadNovin(int port, string ip)
		{
			pos = new PCPOS();
			PortNum = port;
			IP = ip;
			isLanConnection = true;
		}

		public BankEghtesadNovin(string portName)
		{
			pos = new PCPOS();
			pos.ConnectionType = PCPOS.cnType.Serial;
			

			PortName = portName;
			// Serial connections always use 115200 baud.
			BaudRate = 115200;
			isLanConnection = false;
		}

		public bool CancelPurchase()
		{
			try
			{
				pos.send_transaction_Trx_Cancel();
				// Returns false only when the cancel call throws. True only means the call
				// returned.
				return true;
			}
			catch (Exception ex)
			{
				return false;
			}
		}

		public bool CancelAvailable
		{
			get
			{
				return true;
			}
		}

		public void PurchaseAsync(decimal amount)
		{
			if (!initialized)
			{
				Initialize();
			}
			if (initialized)
			{
				pos.Amount = amount.ToString();
				pos.send_transaction();
			}
		}

		private void ResponseReady(string res)
		{
			Response response = new Response();
			response.PosType = PosType.BankEghtesadNovin;
			// The parsed text is split on CRLF. Each line gives a two-letter header before '=' and
			// the text after '=' minus its first character, e.g. "RS= 00" gives "RS" and "00".
			// Parsing stops at the first SR line. A line with no '=', or with fewer than two
			// characters before it, throws.
			string[] a = pos.Response.GetParsedResp(res).Split(new string[] { "\r\n" }, StringSplitOptions.None);
			string errCode = "0";
			for (int i = 0; i < a.Length; i++)
			{
				string header = a[i].Split('=')[0].Substring(0, 2);
				if (header == "SR")
				{
					break;
				}
				string value = a[i].Split('=')[1].Substring(1);
				switch (header)
				{
					case "RS":
						response.Success = value == "00";
						errCode = value;
						break;
					case "PN":
						response.CardNumber = value;
						break;
					case "AM":
						// An empty AM value gives amount 0 instead of a conversion error.
						response.Amount = value != "" ? Convert.ToDecimal(value) : 0;
						break;
					case "TI":
						response.DateTime = value;
						break;
					case "RN":
						response.ReferenseNumber = value;
						break;
					case "TR":
						response.TrackingNumber = value;
						break;
					case "TM":
						response.TerminalNumber = value;
						break;
				}
			}
			// If no RS line was read, errCode is still "0", so a failure reaches here with
			// ErrorCode 0 and an empty description.
			if (!response.Success)
			{
				response.ErrorCode = Convert.ToInt32(errCode);
				response.ErrorDescription = GetErrorDescription(errCode);
			}
			initialized = false;
			ResponseEvent(PosType.BankEghtesadNovin, response);

		}
		private void Initialize()
		{
			if (!initialized)
			{
				if (isLanConnection)
				{
					pos.Ip = IP;
					pos.Port = PortNum;
					pos.ConnectionType = PCPOS.cnType.lan;
				}
				else //Serial
				{
					pos.ComPort = PortName;
					pos.baudRate = BaudRate;
					pos.ConnectionType = PCPOS.cnType.Serial;
				}

				// Removing before adding keeps exactly one ResponseReady subscription, even though
				// Initialize reruns after every reply.
				pos.GetResponse -= new PCPOS.ResponseEventHandler(ResponseReady);
				pos.GetResponse += new PCPOS.ResponseEventHandler(ResponseReady);
				initialized = true;
			}
		}

		/// <summary>
		/// Maps the listed codes to fixed Persian messages. Any other code, including "00", returns
		/// an empty string.
		/// </summary>
		public string GetErrorDescription(string code)
		{
			string res = "";
			switch (code)
			{
				case "12":
					res = "تراکنش نامعتبر است";
					break;
				case "50":
					res = "عدم برقراری ارتباط با مرکز";
					break;
				case "51":
					res = "موجودی کافی نیست";
					break;
				case "54":
					res = "تاریخ انقضای کارت سپری شده است";
					break;
				case "55":
					res = "رمز کارت نادرست است";
					break;
				case "56":
					res = "کارت نامعتبر است";
					break;
				case "58":
					res = "پایانه غیر مجاز است";
					break;
				case "61":
					res = "مبلغ تراکنش بیش از حد مجاز است";
					break;
				case "65":
					res = "تعداد دفعات ورود رمز غلط بیش از حد مجاز است";
					break;
				case "99":
					res = "لغو درخواست";
					break;
			}
			return res;
		}
	}
}
