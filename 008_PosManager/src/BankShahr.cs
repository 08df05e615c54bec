/*
 * Runs a purchase through the PAX PosCommander, over LAN or a serial port, and raises
 * ResponseEvent before PurchaseAsync returns, because Purchase hands back its result directly.
 * Both constructors take the commander from the static PosCommander.Instance and only store the
 * link settings. The first purchase, and any purchase after a failed attempt, calls Init on that
 * same commander. The result is copied into a Response. GetErrorDescription picks a fixed Persian
 * message either from the bank's response code or from the device's error code.
 */
using System;
using PAX.PCPOS;
using System.Net;
using System.Globalization;

namespace PosManager
{
    /// <summary>
    /// Implements IPos without cancellation; CancelAvailable and CancelPurchase both report false.
    /// </summary>
    public class BankShahr : IPos
    {
        PosCommander posCommander;
        /// <summary>
        /// Holds the value returned by the last Init call and is never cleared after a purchase, so
        /// once Init succeeds, later purchases skip Initialize.
        /// </summary>
        bool initialized;
        IPAddress ip;
        /// <summary>
        /// Passed to Init in both link modes.
        /// </summary>
        int timeout;
        string portName, baudRate;
        /// <summary>
        /// Chosen by the constructor and read only by Initialize, where it decides which Init
        /// overload runs.
        /// </summary>
        bool isLanConnection;

        #region IPos Members

        public event ResponseEventDelegate ResponseEvent;

        public bool CancelAvailable
        {
            get { return false; }
        }

        /// <summary>
        /// LAN setup: only an address and a timeout are stored; no port number is kept.
        /// </summary>
        public BankShahr(IPAddress ip, int timeout)
        {
            posCommander = PosCommander.Instance;
            this.ip = ip;
            this.timeout = timeout;
            this.isLanConnection = true;
        }

        /// <summary>
        /// Serial setup: the port name and baud rate are kept as given and passed to Init
        /// unchanged.
        /// </summary>
        public BankShahr(string portName, string baudRate, int timeout)
        {
            posCommander = PosCommander.Instance;
            this.isLanConnection = false;
            this.portName = portName;
            this.baudRate = baudRate;
            this.timeout = timeout;
        }

        /// <summary>
        /// Drops the reference to the commander and does not call anything on it.
        /// </summary>
        ~BankShahr()
        {
            posCommander = null;
        }

        /// <summary>
        /// Calls the Init overload that matches the stored link and keeps its result. On failure,
        /// initialized stays false and the next purchase calls Init again on the same commander.
        /// </summary>
        private void Initialize()
        {
            
            if (isLanConnection)
                initialized = posCommander.Init(ip, timeout);
            else
                initialized = posCommander.Init(portName, baudRate, timeout);
        }

        /// <summary>
        /// Despite its name, this method waits for Purchase to finish, then raises ResponseEvent
        /// before returning. If initialization fails, the event still fires, with a Response that
        /// carries only the fixed connection message.
        /// </summary>
        public void PurchaseAsync(decimal amount)
        {
            Response response = new Response();
            if (!initialized)
            {
                Initialize();
            }
            if (initialized)
            {
                // The amount is formatted with InvariantCulture, so 2500.5 is sent as "2500.5" on
                // any machine locale.
                PAX.PCPOS.Response purchaseResult = posCommander.Purchase("", amount.ToString(CultureInfo.InvariantCulture), true, "", "", "");
                response.ErrorCode = purchaseResult.ErrorCode;
                // The description is filled for every completed purchase, successful or not, and
                // the rules for choosing it are in GetErrorDescription.
                response.ErrorDescription = GetErrorDescription(purchaseResult);

                if (purchaseResult.TransactionInfo != null)
                {
                    // Success requires both the library's success flag and a bank response code of
                    // "00".
                    response.Success = purchaseResult.Success && purchaseResult.TransactionInfo.ResponseCode == "00";
                    // decimal.Parse uses the current culture and throws on empty or non-numeric
                    // text, and that would stop the event from being raised.
                    response.Amount = decimal.Parse(purchaseResult.TransactionInfo.Amount);
                    response.CardNumber = purchaseResult.TransactionInfo.PAN;
                    // Assumes a compact timestamp of at least 14 characters and splits it into 4,
                    // 2, 2, 2, 2 and 2 characters. For example, "12345678901234" becomes
                    // "1234/56/78 90:12:34", and a shorter string makes Substring throw.
                    response.DateTime = purchaseResult.TransactionInfo.DateTime.Substring(0, 4) + "/" + purchaseResult.TransactionInfo.DateTime.Substring(4, 2) + "/" + purchaseResult.TransactionInfo.DateTime.Substring(6, 2) +
                                        " " + purchaseResult.TransactionInfo.DateTime.Substring(8, 2) + ":" + purchaseResult.TransactionInfo.DateTime.Substring(10, 2) + ":" + purchaseResult.TransactionInfo.DateTime.Substring(12, 2);
                    response.ReferenseNumber = purchaseResult.TransactionInfo.RRN;
                    // Stan goes to TrackingNumber and RRN to ReferenseNumber, unlike BankSepah,
                    // where RRN fills both.
                    response.TrackingNumber = purchaseResult.TransactionInfo.Stan;
                }

                // Read outside the TransactionInfo check, so the terminal id is copied whenever
                // the commander answered, even without transaction details.
                response.TerminalNumber = purchaseResult.PosInformation.TerminalId;
            }
            else
            {
                response.ErrorDescription = "ارتباط با کارت خوان برقرار نشد ، لطفا تنظیمات و ارتباط را چک کنید";
            }
            ResponseEvent(PosType.BankShahr, response);
        }

        /// <summary>
        /// Chooses between two tables. The first is for bank response codes when the device itself
        /// completed without error. The second is for the device's own ErrorCode. Any code missing
        /// from the chosen table leaves an empty string or the general message, as noted below.
        /// </summary>
        public string GetErrorDescription(PAX.PCPOS.Response response)
        {
            string errorDescription = "";

            // This branch is taken only when the device reports success with error code 0 but the
            // bank did not approve with "00".
            if (response.Success && response.ErrorCode == 0 && response.TransactionInfo != null && response.TransactionInfo.ResponseCode != "00")
            {
                // The response code text is parsed as an integer, so "05" and "5" both reach case
                // 5. Non-numeric text throws FormatException.
                switch (int.Parse(response.TransactionInfo.ResponseCode))
                {
                    // Many bank codes share the same text here, for example 1, 5, 17, 39, 64, 65,
                    // 75, 76, 77 and 96.
                    case 1:
                        errorDescription = "از انجام تراکنش صرفنظر شد";
                        break;
                    case 2:
                        errorDescription = "شده است reverse قبلا";
                        break;
                    case 3:
                        errorDescription = "پذیرنده کارت نامعتبر است";
                        break;
                    case 5:
                        errorDescription = "از انجام تراکنش صرفنظر شد";
                        break;
                    case 6:
                        errorDescription = "خطای داخلی رخ داده است";
                        break;
                    case 9:
                        errorDescription = "سیستم مشغول است - لطفا بعدا تراکنش ارسال نمائید";
                        break;
                    case 10:
                        errorDescription = "Partial Dispense";
                        break;
                    case 12:
                        errorDescription = "تراکنش نامعتبر";
                        break;
                    case 13:
                        errorDescription = "مبلغ نادرست";
                        break;
                    case 14:
                        errorDescription = "شماره کارت شناخته شده نیست";
                        break;
                    case 15:
                        errorDescription = "صادر کننده ناشناخته میباشد";
                        break;
                    case 17:
                        errorDescription = "از انجام تراکنش صرفنظر شد";
                        break;
                    case 19:
                        errorDescription = "ورود مجدد تراکنش";
                        break;
                    case 20:
                        errorDescription = "کد پاسخ نامعتبر است";
                        break;
                    case 21:
                        errorDescription = "هیچ عملی انجام نمیگیرد";
                        break;
                    case 22:
                        errorDescription = "عملکرد نادرست سیستم";
                        break;
                    case 25:
                        errorDescription = "رکورد پیدا نشد";
                        break;
                    case 30:
                        errorDescription = "قالب پیام نامعتبر است";
                        break;
                    case 31:
                        errorDescription = "پذیرنده کارت نامعتبر است";
                        break;
                    case 32:
                        errorDescription = "Completed Partialy";
                        break;
                    case 33:
                        errorDescription = "تاریخ انقضای کارت سپری شده است";
                        break;
                    case 34:
                        errorDescription = "NOT approval";
                        break;
                    case 36:
                        errorDescription = "کارت محدود شده است";
                        break;
                    case 38:
                        errorDescription = "از حد مجاز گذشته است (PIN) ورود شماره شناسائی فردی";
                        break;
                    case 39:
                        errorDescription = "از انجام تراکنش صرفنظر شد";
                        break;
                    case 40:
                        errorDescription = "تراکنش نامشخص";
                        break;
                    case 41:
                        errorDescription = "کارت مفقود شده یا مسدود موقت است";
                        break;
                    case 43:
                        errorDescription = "کارت دزدیده یا مسدود دائم است";
                        break;
                    case 51:
                        errorDescription = "کمبود وجه";
                        break;
                    case 54:
                        errorDescription = "تاریخ استفاده از کارت به پایان رسیده است";
                        break;
                    case 55:
                        errorDescription = "رمز نامعتبر است";
                        break;
                    case 56:
                        errorDescription = "کارت نامعتبر";
                        break;
                    case 57:
                        errorDescription = "تراکنش غیر مجاز";
                        break;
                    case 58:
                        errorDescription = "تراکنش غیر مجاز";
                        break;
                    case 61:
                        errorDescription = "مبلغ بیش از حد مجاز";
                        break;
                    case 62:
                        errorDescription = "کارت محدود شده است";
                        break;
                    case 64:
                        errorDescription = "از انجام تراکنش صرفنظر شد";
                        break;
                    case 65:
                        errorDescription = "از انجام تراکنش صرفنظر شد";
                        break;
                    case 66:
                        errorDescription = "شماره حساب فعال نیست";
                        break;
                    case 67:
                        errorDescription = "شد Capture کارت";
                        break;
                    case 68:
                        errorDescription = "جواب دریافتی با تاخیر آمده است";
                        break;
                    case 75:
                        errorDescription = "از انجام تراکنش صرفنظر شد";
                        break;
                    case 76:
                        errorDescription = "از انجام تراکنش صرفنظر شد";
                        break;
                    case 77:
                        errorDescription = "از انجام تراکنش صرفنظر شد";
                        break;
                    case 78:
                        errorDescription = "کارت فعال نیست";
                        break;
                    case 79:
                        errorDescription = "حساب تعریف نشده است";
                        break;
                    case 80:
                        errorDescription = "پردازش تراکنش دارای اشکال است";
                        break;
                    case 84:
                        errorDescription = "عدم دریافت پاسخ";
                        break;
                    case 85:
                        errorDescription = "نامعتبر است Originator شماره";
                        break;
                    case 90:
                        errorDescription = "Cutoff درحال پردازش";
                        break;
                    case 91:
                        errorDescription = "عدم دریافت پاسخ";
                        break;
                    case 92:
                        errorDescription = "صادر کننده کارت نامعتبر است";
                        break;
                    case 93:
                        errorDescription = "تراکنش کامل نشده است";
                        break;
                    case 94:
                        errorDescription = "تراکنش تکراری است";
                        break;
                    case 96:
                        errorDescription = "از انجام تراکنش صرفنظر شد";
                        break;
                    // A bank code not listed, such as 99, gets the general payment-problem
                    // message.
                    default:
                        errorDescription = "مشکلی در پرداخت با دستگاه به وجود آمده است";
                        break;
                };

            }
            else
                switch (response.ErrorCode)
                {
                    // The device error table covers codes 1 through 16 only. A code outside that
                    // range, including 0, leaves the description empty. For example, an approved
                    // purchase with error code 0 and response code "00" comes back with an empty
                    // description.
                    case 1:
                        errorDescription = "لطفا کاغذ دستگاه را چک کنید";
                        break;
                    case 2:
                        errorDescription = "رمز افلاین اشتباه وارد شده است";
                        break;
                    case 3:
                        errorDescription = "عملیات توسط کاربر لغو شده است";
                        break;
                    case 4:
                        errorDescription = "کارت غیر مجاز میباشد";
                        break;
                    case 5:
                        errorDescription = "مبلغ اشتباه وارد شده است";
                        break;
                    case 6:
                        errorDescription = "خطای امنیت";
                        break;
                    case 7:
                        errorDescription = "خطا در خرید";
                        break;
                    case 8:
                        errorDescription = "سرویس غیر فعال میباشد";
                        break;
                    case 9:
                        errorDescription = "تنظیمات دستگاه اشتباه است";
                        break;
                    case 10:
                        errorDescription = "دسته گردش باز میباشد";
                        break;
                    case 11:
                        errorDescription = "تراکنش آخر وجود ندارد";
                        break;
                    case 12:
                        errorDescription = "موجودی کافی نیست";
                        break;
                    case 13:
                        errorDescription = "خطای شبکه و ارتباط پوز با سوئیچ رخ داده است";
                        break;
                    case 14:
                        errorDescription = "خطای ناشناخته در دستگاه اتفاق افتاده است";
                        break;
                    case 15:
                        errorDescription = "بازه زمانی انجام تراکنش پایان یافته است";
                        break;
                    case 16:
                        errorDescription = "پارامتر های ورودی اشتباه میباشد";
                        break;
                };
            // Either an entry from one of the tables or an empty string; this method never returns
            // null.
            return errorDescription;
        }

        #endregion
        /// <summary>
        /// Always returns false and never contacts the commander.
        /// </summary>
        public bool CancelPurchase()
        {
            return false;
        }
    }
}
