/*
 * Connects a terminal driven through the PCPOS object to IPos. PurchaseAsync lets Initialize apply
 * the connection settings and subscribe ResponseReady, then sends the amount. ResponseReady parses
 * the reply and clears initialized. It raises ResponseEvent unless a cancel was requested for the
 * current sale. Cancels reach the terminal only over LAN. BuildResponse separately decodes a
 * length-prefixed reply string into a Response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Intek.PcPosLibrary;
using System.Net.Sockets;
using System.IO.Ports;

namespace PosManager
{
	class BankParsian : IPos
	{
		System.IO.Ports.SerialPort serialPort;
		int responseTimeout;

		private bool initialized = false;
		string IP;
		int PortNum;
		PCPOS pos;
		bool isLanConnection;
		/// <summary>
		/// Set by a LAN CancelPurchase and cleared when the next purchase starts. While it is set,
		/// ResponseReady parses the reply but raises no event.
		/// </summary>
		bool cancelPurchase;
		string PortName;
		int BaudRate;

		public event ResponseEventDelegate ResponseEvent;

		/// <summary>
		/// model = Parsian-F550
		/// </summary>
		public bool CancelAvailable
		{
			get
			{
				return isLanConnection;
			}
		}

		string comPortName = "";
		public BankParsian(string comPortName, int responseTimeout)
		{
			this.comPortName = comPortName;
			this.responseTimeout = responseTimeout;
			isLanConnection = false;
		}


		public BankParsian(int port, string ip)
		{
			pos = new PCPOS();
			PortNum = port;
			IP = ip;
			isLanConnection = true;
			cancelPurchase = false;
		}

		public BankParsian(string portName)
		{
			pos = new PCPOS();
			pos.ConnectionType = PCPOS.cnType.Serial;

			PortName = portName;
			// Serial connections always use 115200 baud.
			BaudRate = 115200;
			isLanConnection = false;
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
				// Clearing the flag before sending keeps a cancel from an earlier sale from hiding
				// this sale's result.
				cancelPurchase = false;
				pos.send_transaction();
			}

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
				else
				{
					pos.ComPort = PortName;
					pos.baudRate = BaudRate;
					pos.ConnectionType = PCPOS.cnType.Serial;
				}

				// Initialize reruns after every reply, and each run adds ResponseReady once more.
				// The initialized check in ResponseReady lets only the first of those calls handle
				// a reply.
				pos.GetResponse += new PCPOS.ResponseEventHandler(ResponseReady);
				initialized = true;
			}
		}

		private void ResponseReady(string res)
		{
			// Replies are ignored while initialized is false. The first handled reply clears the
			// flag below, so repeated deliveries of that reply are dropped.
			if (initialized)
			{
				Response response = new Response();
				response.PosType = PosType.BankParsian;
				// Lines are split on CRLF. The header is the first two characters before '=', and
				// the value is the text after '=' minus its first character, e.g. "AM= 15000"
				// gives "AM" and "15000". Parsing stops at SR. A line without '=' throws.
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
				if (!response.Success)
				{
					response.ErrorCode = Convert.ToInt32(errCode);
					response.ErrorDescription = GetErrorDescription(errCode);
				}
				// Cleared before the event so the next purchase reruns Initialize.
				initialized = false;
				// After a LAN cancel, the parsed result is dropped and no event is raised.
				if (!cancelPurchase)
				{
					ResponseEvent(PosType.BankParsian, response);
				}
			}
		}

		/// <summary>
		/// Maps the listed codes to fixed Persian messages. Unlisted codes, including "00", give an
		/// empty string.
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

		private Response ReceiveData()
		{
			byte[] bDataLen = new byte[4];
			byte[] m_receivedBytes = new byte[500];
			Response response = new Response();
			try
			{
				serialPort.ReceivedBytesThreshold = 4;
				int totalReceivedByte = 0;
				do
				{
					int count = serialPort.Read(bDataLen, totalReceivedByte, 4 - totalReceivedByte);
					totalReceivedByte += count;
				} while (totalReceivedByte != 4);
				int length = int.Parse(System.Text.Encoding.ASCII.GetString(bDataLen));
				serialPort.ReceivedBytesThreshold = length;
				m_receivedBytes = new byte[length];
				totalReceivedByte = 0;
				do
				{
					int count = serialPort.Read(m_receivedBytes, totalReceivedByte, length - totalReceivedByte);
					totalReceivedByte += count;
				} while (totalReceivedByte != length);

				var result = System.Text.Encoding.GetEncoding(1256).GetString(m_receivedBytes);
				response = BuildResponse(result);
			}
			catch (Exception ex)
			{
				if (ex.Message.Contains("The operation has timed out."))
				{
					response.ErrorDescription = "تراکنش انجام نشد ، بازه زمانی انجام تراکنش پایان یافته است";
				}
			}
			finally
			{
				serialPort.Close();
			}
			return response;
		}
		/// <summary>
		/// Decodes a reply made of a five-character header and then fields. Each field has a
		/// two-letter type, a three-digit length and that many characters of data. Example: after
		/// the header, "RS00200TR006123456" gives RS with data "00", so ErrorCode 0 and Success
		/// true. It then gives TR with data "123456" as TrackingNumber. The loop stops once five or
		/// fewer characters remain, so such a tail is never read.
		/// </summary>
		public Response BuildResponse(string responseString)
		{
			Response response = new Response();
			//Remove StartPack
			responseString = responseString.Remove(0, 5);

			while (responseString.Length > 5)
			{
				//Read DataType
				string dataType = responseString.Substring(0, 2);
				//Read Data Length
				int dataLen = int.Parse(responseString.Substring(2, 3));
				//Remove DataType and Data Length From responseString
				responseString = responseString.Remove(0, 5);
				//Read Data
				string data = responseString.Substring(0, dataLen);

				//Remove Data From responseString
				responseString = responseString.Remove(0, dataLen);
				switch (dataType)
				{
					// SR and PD fields are consumed and skipped. The continue moves on to the next
					// field.
					case "SR":
						continue;
					case "PD":
						//پیام بین پوز و پذیرنده که نیاز به نمایش دستی توسط پذیرنده دارد
						continue;
					case "RS":
						//پاسخ تراکنش
						response.ErrorCode = int.Parse(data);
						// Codes without their own text, e.g. 5, get the general failure message
						// from the default branch.
						if (response.ErrorCode > 0)
						{
							//پاسخ خطا بر گشته
							switch (response.ErrorCode)
							{
								case 12:
									response.ErrorDescription = "تراکنش نامعتبر است";
									break;
								case 50:
									response.ErrorDescription = "عدم برقراری ارتباط با مرکز";
									break;
								case 51:
									response.ErrorDescription = "موجودی کافی نمی باشد";
									break;
								case 54:
									response.ErrorDescription = "تاریخ انقضای کارت سپری شده است";
									break;
								case 55:
									response.ErrorDescription = "رمز کارت اشتباه است";
									break;
								case 56:
									response.ErrorDescription = "کارت نامعتبر است";
									break;
								case 58:
									response.ErrorDescription = "پایانه غیر مجاز است";
									break;
								case 61:
									response.ErrorDescription = "مبلغ تراکنش بیش از حد مجاز می باشد";
									break;
								case 65:
									response.ErrorDescription = "تعداد دفعات ورود رمز غلط بیش از حد مجاز است";
									break;
								case 99:
									response.ErrorDescription = "لغو درخواست";
									break;
								default:
									response.ErrorDescription = "مشکلی در پرداخت با دستگاه به وجود آمده است";
									break;
							}
						}
						// Success follows the code alone: 0 means success, any other value means
						// failure.
						response.Success = response.ErrorCode == 0;
						break;
					case "TR":
						response.TrackingNumber = data;
						break;
					case "RN":
						response.ReferenseNumber = data;
						break;
					case "TM":
						response.TerminalNumber = data;
						break;
					case "AM":
						// AM must be numeric text.
						response.Amount = decimal.Parse(data);
						break;
					case "PN":
						response.CardNumber = data;
						break;
					case "TI":
						response.DateTime = data;
						break;
				}
			}
			return response;
		}


		public bool CancelPurchase()
		{
			// Over serial no cancel is sent and true is returned. The flag stays unchanged, so the
			// sale's result is still raised.
			if (isLanConnection)
			{
				try
				{
					// Set before sending, so a reply for the cancelled sale is not raised even if
					// the send then throws.
					cancelPurchase = true;
					pos.send_transaction_Trx_Cancel();
					return true;
				}
				catch (Exception ex)
				{
					return false;
				}
			}
			else
			{
				return true;
			}
		}

		~BankParsian()
		{
			if (serialPort != null)
			{
				serialPort.Close();
			}
			serialPort = null;
		}
	}

}
