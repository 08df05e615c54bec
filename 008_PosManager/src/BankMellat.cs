/*
 * Connects a terminal driven through the Transaction class to IPos, over TCP/IP or serial. Unlike
 * the other adapters, PurchaseAsync blocks inside Debits_Goods_And_Service. It raises
 * ResponseEvent itself before returning, so the handler runs on the caller's thread. Initialize
 * builds the Transaction and its Connection once, and they are reused for later sales. Failures
 * keep the library's ReturnCode and get a Persian text from GetErrorDescription. Cancelling is not
 * offered.
 */
using System;
using Bamad.PosPcLib;
using POS_PC_v3;
using System.Net;
using System.Net.Sockets;

namespace PosManager
{
	public class BankMellat : IPos
	{
		private bool initialized = false;
		IPAddress ip = null;
		int timeout;
		int lanPort;
		string portName;
		/// <summary>
		/// Kept as text and parsed with int.Parse in Initialize, so a non-numeric value throws
		/// there for serial connections.
		/// </summary>
		string baudRate;
		bool isLanConnection = false;


		public event ResponseEventDelegate ResponseEvent;

		public bool CancelAvailable
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// سازنده کلاس بانک ملت
		/// </summary>
		/// <param name="portName">نام پورت کامپیوتر</param>
		/// <param name="baudRate">BaudRate</param>
		/// <param name="timeout">حد اکثر زمان انتظار برای دریافت پاسخ از دستگاه - میلی ثانیه</param>
		public BankMellat(string portName, string baudRate, int timeout)
		{
			isLanConnection = false;
			this.portName = portName;
			this.baudRate = baudRate;
			this.timeout = timeout;
		}

		/// <summary>
		/// سازنده کلاس بانک ملت
		/// </summary>
		/// <param name="ip">آدرس آی پی دستگاه</param>
		/// <param name="port">شماره پورت دستگاه</param>
		/// <param name="timeout">حد اکثر زمان انتظار برای دریافت پاسخ از دستگاه - میلی ثانیه</param>
		public BankMellat(IPAddress ip, int port, int timeout)
		{
			this.ip = ip;
			this.lanPort = port;
			this.timeout = timeout;
			isLanConnection = true;
		}

		/// <summary>
		/// Null until the first PurchaseAsync runs Initialize, then reused for every later sale.
		/// </summary>
		Transaction txn;
		Transaction.Connection _ConnectionInfo;

		private void Initialize()
		{
			if (!initialized)
			{
				// The timeout only becomes the serial read timeout. The TCP/IP branch sets no
				// timeout.
				_ConnectionInfo = new Transaction.Connection();
				if (isLanConnection)
				{
					_ConnectionInfo.CommunicationType = "TCP/IP";
					_ConnectionInfo.POS_IP = ip.ToString();
					_ConnectionInfo.POS_PORTtcp = lanPort;
				}
				else
				{
					_ConnectionInfo.CommunicationType = "SERIAL";
					_ConnectionInfo.PC_PORT_Name = portName;
					_ConnectionInfo.PC_PORT_BaudRate = int.Parse(baudRate);
					_ConnectionInfo.PC_PORT_ReadTimeout = timeout;
				}
				// initialized is set only after the Transaction is built. If a setting throws, the
				// next PurchaseAsync tries the whole setup again.
				txn = new Transaction(_ConnectionInfo);
				initialized = true;
			}
		}

		public void PurchaseAsync(decimal amount)
		{
			if (!initialized)
			{
				Initialize();
			}
			Response response = new Response();
			if (initialized)
			{
				// Blocks until the terminal answers. The first argument "1" and the three empty
				// strings are the same on every sale.
				Result res = txn.Debits_Goods_And_Service("1", amount.ToString(), string.Empty, string.Empty, string.Empty);
				// ReturnCode 100 is the only success value. Any other code is copied into
				// ErrorCode.
				if (res.ReturnCode == 100)
				{
					response.Success = true;
					// TotalAmount must be numeric text.
					response.Amount = decimal.Parse(res.TotalAmount);
					// Twelve asterisks are appended to the PAN as returned.
					response.CardNumber = res.PAN + "************";
					response.DateTime = res.TransactionDate + " " + res.TransactionTime;
					// Passing these through long.Parse drops leading zeros, e.g. "000123456789"
					// becomes "123456789". An empty or non-numeric value throws here.
					response.ReferenseNumber = long.Parse(res.SerialTransaction).ToString();
					response.TrackingNumber = long.Parse(res.TraceNumber).ToString();
					response.TerminalNumber = long.Parse(res.TerminalNo).ToString();
				}
				else
				{
					response.ErrorCode = res.ReturnCode;
					response.ErrorDescription = this.GetErrorDescription(res);
				}
			}
			// Raised without a null check, so a handler must be subscribed before the first
			// purchase.
			ResponseEvent(PosType.BankMellat, response);
		}
	
		/// <summary>
		/// Looks up a fixed Persian description for failure codes 101 to 134, 161 to 176 and 200.
		/// Any other ReturnCode, including 100, gives an empty string.
		/// </summary>
		public string GetErrorDescription(Result response)
		{
			string ErrDescription = ""; 
			switch(response.ReturnCode)
			{
				case 101: ErrDescription = "سایز پیام دریافتی از پوز نامعتبر است";
					break;
				case 102: ErrDescription = "پیام دریافتی از پی سی نامعتبراست";
					break;
				case 103: ErrDescription = "نوع تراکنش دریافتی از پوز در پاسخ نامعتبر است";
					break;
				case 104: ErrDescription = "مبلغ وارد شده یا مبلغ دریافتی از پوز در پاسخ نامعتبر است";
					break;
				case 105: ErrDescription = "شناسه پرداخت وارد شده نامعتبر است";
					break;
				case 106: ErrDescription = "انتظار برای دریافت پاسخ از پوز در پورت سریال نامعتبر است";
					break;
				case 107: ErrDescription = "زمان انتظار برای دریافت داده ها از پوز در پورت سریال به پایان رسید";
					break;
				case 108: ErrDescription = "تراکنش ناموفق: پاسخی از سرور دریافت نشد";
					break;
				case 109: ErrDescription = "تراکنش ناموفق: موجودی کافی نیست، سرور پایین است یا غیره";
					break;
				case 110:ErrDescription = "تراکنش ناموفق: خطای پرینتر";
					break;
				case 111:ErrDescription = "تراکنش ناموفق: خطای ارتباط";
					break;
				case 112:ErrDescription = "تراکنش ناموفق: خطا در ارسال تسویه، ریورسال یا ایجاد تراکنش";
					break;
				case 113:ErrDescription = "نام پورت سریال وارد شده نامعتبر است";
					break;
				case 114:ErrDescription = "تراکنش ناموفق: توسط کاربر کنسل شد";
					break;
				case 115:ErrDescription = "شناسه قبض وارد شده نامعتبر است";
					break;
				case 116:ErrDescription = "شناسه پرداخت وارد شده نامعتبر است";
					break;
				case 117:ErrDescription = "خطا در بازکردن پورت سریال";
					break;
				case 118:ErrDescription = "خطای امنیتی: خطا در ارسال اطلاعات روی پورت سریال";
					break;
				case 119:ErrDescription = "پورت انتخاب شده، پورت سریال نمی باشد";
					break;
				case 120:ErrDescription = "یک یا چند مشخصه پورت سریال نامعتبر است";
					break;
				case 121:ErrDescription = "آرگومان های متد نامعتبر است: نام پورت سریال نامعتبر است";
					break;
				case 122:ErrDescription = "خطا در ارسال اطلاعات روی پوز";
					break;
				case 123:ErrDescription = "خطای پایان زمان در ارسال اطلاعات روی پورت سریال";
					break;
				case 124:ErrDescription = "کارت روی پوز کشیده نشده است";
					break;
				case 125:ErrDescription = "شناسه حساب نامعتبر است";
					break;
				case 126:ErrDescription = "شناسه حساب دریافتی از پی سی برای تراکنش پرداخت نامعتبر است";
					break;
				case 127:ErrDescription = "شناسه حساب دریافتی از پوز برای تراکنش پرداخت نامعتبر است";
					break;
				case 128:ErrDescription = "مبلغ دریافتی از پی سی نامعتبر است";
					break;
				case 129:ErrDescription = "شماره پیگیری دریافتی از پوز نامعتبر است";
					break;
				case 130:ErrDescription = "شناسه قبض دریافتی از پی سی نامعتبر است";
					break;
				case 131:ErrDescription = "شناسه پرداخت دریافتی از پی سی نامعتبر";
					break;
				case 132:ErrDescription = "داده های اضافی دریافتی از پی سی نامعتبر است";
					break;
				case 133:ErrDescription = "مبلغ کل دریافتی از پی سی در تراکنش پرداخت چندوجهی نامعتبر است";
					break;
				case 134:ErrDescription = "داده های دریافتی از پی سی تایید نشد";
					break;
				case 161:ErrDescription = "داده های پرداخت چندوجهی نامعتبر است";
					break;
				case 162:ErrDescription = "مبلغ وارد شده در پرداخت چندحسابی نامعتبر است";
					break;
				case 163:ErrDescription = "شماره پیگیری وارد شده نامعتبر است";
					break;
				case 164:ErrDescription = "داده های رسیده به پوز یا پی سی نامعتبر است";
					break;
				case 165:ErrDescription = "نوع اتصال وارد شده نامعتبر است";
					break;
				case 166:ErrDescription = "پورت وارد شده نامعتبر است";
					break;
				case 167:ErrDescription = "زمان وارد شده برای دریافت اطلاعات از پوز نامعتبر است";
					break;
				case 168:ErrDescription = "خطا در ساخت سوکت";
					break;
				case 169:ErrDescription = "خطا در ارسال اطلاعات از پوز";
					break;
				case 170:ErrDescription = "خطا در دریافت اطلاعات از پوز";
					break;
				case 171:ErrDescription = "خطا در فرمت پیام پذیرنده";
					break;
				case 172:ErrDescription = "خطا در آماده سازی اطلاعات برای ارسال";
					break;
				case 173:ErrDescription = "خطا در دریافت اطلاعات از پوز";
					break;
				case 174:ErrDescription = "خطا در دریافت اطلاعات از پوز";
					break;
				case 175:ErrDescription = "خطا در محاسبه سی ار سی";
					break;
				case 176:ErrDescription = "داده های اضافی پذیرنده نامعتبر است";
					break;
				case 200:ErrDescription = "خطاهای دیگر";
					break;
			}
			return ErrDescription;
		}

		/// <summary>
		/// Always false, matching CancelAvailable.
		/// </summary>
		public bool CancelPurchase()
		{
			return false;
		}
	}
}
