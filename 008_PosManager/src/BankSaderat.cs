/*
 * Runs one card sale at a time on a terminal through the PcPosClassLibrary SDK, over LAN or a
 * serial port, and reports each outcome through ResponseEvent. PurchaseAsync creates the SDK
 * object if needed, attaches Pos_DataRecieved and sends the sale without waiting for it. The reply
 * handler builds a Response, ends the SDK session with Finish and Close, clears the initialized
 * flag and raises the event, so every later purchase runs on a new SDK object. GetErrorDescription
 * maps the terminal's error code to a fixed Persian message or, for any other code, to the SDK's
 * own message.
 */
using System;
using PcPosClassLibrary;

namespace PosManager
{
    /// <summary>
    /// Implements IPos with no way to cancel: CancelAvailable and CancelPurchase both return false,
    /// so a sent sale ends only when the terminal replies.
    /// </summary>
    public class BankSaderat : IPos
    {

        /// <summary>
        /// Set by Initialize and cleared in Pos_DataRecieved after the link is closed. While it is
        /// false, PurchaseAsync builds a new SDK object before selling.
        /// </summary>
        bool initialized;
        string IP;
        int PortNum;
        string PortName;
        /// <summary>
        /// Fixed by the constructor that was used and read only by Initialize, where it selects
        /// between the LAN and the serial SDK constructor.
        /// </summary>
        bool isLanConnection;
        /// <summary>
        /// The SDK object for the current sale. It is closed after each reply, so it is replaced on
        /// the next purchase.
        /// </summary>
        PcPosClassLibrary.PCPOS pos;
        decimal price;

        public bool CancelAvailable
        {
            get { return false; }
        }

        #region IPos Members

        /// <summary>
        /// Raised once per reply, from Pos_DataRecieved. The handler invokes it directly, so a
        /// subscriber must be attached before a reply comes in.
        /// </summary>
        public event ResponseEventDelegate ResponseEvent;

        /// <summary>
        /// LAN setup. The terminal is reached at ip on port, and PortName is not read in this mode.
        /// </summary>
        public BankSaderat(int port, string ip)
        {
            PortNum = port;
            IP = ip;
            isLanConnection = true;
        }

        /// <summary>
        /// Serial setup. Only PortName is kept; PortNum and IP stay at their defaults and are not
        /// read in this mode.
        /// </summary>
        public BankSaderat(string portName)
        {
            PortName = portName;
            isLanConnection = false;
        }

        /// <summary>
        /// Always returns false and does not touch the terminal.
        /// </summary>
        public bool CancelPurchase()
        {
            return false;
        }
        
        /// <summary>
        /// Sends the sale and returns at once; the outcome comes later through Pos_DataRecieved and
        /// ResponseEvent. The second check keeps Sale from running unless an SDK object is ready.
        /// </summary>
        public void PurchaseAsync(decimal amount)
        {

            if (!initialized)
            {
                Initialize();
            }

            if (initialized)
            {
                price = amount;
                // Subscribed on every call, because the previous reply closed the old pos and the
                // newly built one has no handler yet.
                pos.DataRecieved += new DataRecievedEventHandler(Pos_DataRecieved);
                // The cast to long truncates the fraction, so 99.9 is sent as 99. A decimal beyond
                // the long range throws OverflowException before the terminal is contacted.
                pos.Sale((long)amount);
            }
        }

        #endregion

        /// <summary>
        /// Creates the SDK object for the chosen link and sets initialized. A second call while
        /// initialized is true leaves the open pos in place.
        /// </summary>
        void Initialize()
        {
            if (!initialized)
            {
                //Initializing Class instance of pos SDK
                if (this.isLanConnection)
                    pos = new PcPosClassLibrary.PCPOS(PortNum, IP);
                else
                    pos = new PcPosClassLibrary.PCPOS(PortName);

                this.initialized = true;
            }
        }

        /// <summary>
        /// The single point where a sale ends. It fills a Response from the reply, then finishes
        /// and closes the terminal session, resets initialized and raises ResponseEvent.
        /// </summary>
        void Pos_DataRecieved(object sender, DataRecievedArgs e)
        {
            Response r = new Response();
            // Set before branching, so every outcome, including an error or an empty reply, is
            // tagged with the bank type.
            r.PosType = PosType.BankSaderat;

            // For an error reply, only ErrorCode and ErrorDescription are filled, and Success
            // stays false.
            if (e.recievedData.HasError)
            {
                r.ErrorCode = e.recievedData.ErrorCode;
                r.ErrorDescription = GetErrorDescription(e.recievedData);
            }
            else
            {
                // Without a reference number the reply counts as unsuccessful even though no error
                // was flagged, and the Response keeps error code 0 and no transaction fields.
                if (e.recievedData.ReferenceNumber != "")
                {
                    r.Success = true;
                    // A non-numeric amount leaves Amount unset, so Finish, Close and the event below
                    // still run.
                    decimal receivedAmount;
                    if (decimal.TryParse(e.recievedData.Amount, out receivedAmount))
                        r.Amount = receivedAmount;
                    // Appends twelve asterisks to the card text as received; "654321" becomes
                    // "654321************".
                    r.CardNumber = e.recievedData.CardNumber + "************";
                    r.DateTime = e.recievedData.JalaliDate;
                    r.ReferenseNumber = e.recievedData.ReferenceNumber;
                    // Stan feeds TrackingNumber, while the reference number feeds ReferenseNumber.
                    r.TrackingNumber = e.recievedData.Stan;
                    r.TerminalNumber = e.recievedData.TerminalCode;
                }
            }

            // The session is finished and closed, and the flag reset, before the event fires. A
            // handler that immediately starts another purchase therefore gets a newly built SDK
            // object.
            pos.Finish();
            pos.Close();
            initialized = false;
            // Raised last, inside the SDK callback. A handler exception propagates from here after
            // cleanup has already run.
            ResponseEvent(PosType.BankSaderat, r);
        }
        /// <summary>
        /// Turns the reply's ErrorCode into a fixed Persian message. Several codes share one text,
        /// for example 77 and 78, or 90 and 125. Codes without a case, such as 4 or 150, fall
        /// through to the reply's ErrorMessage.
        /// </summary>
        public string GetErrorDescription(RecievedData response)
        {
            // Always replaced, since every switch path, default included, assigns a value.
            string errorDescription = "";
            switch (response.ErrorCode)
            {
                case 2:
                    errorDescription = "قبلا رزرو شده است";
                    break;
                case 3:
                    errorDescription = "فروشنده نامعتبر";
                    break;
                case 9:
                    errorDescription = "سیستم مشغول است";
                    break;
                case 12:
                    errorDescription = "تراکنش نامعتبر است";
                    break;
                case 13:
                    errorDescription = "مقدار نادرست است";
                    break;
                case 14:
                    errorDescription = "شماره کارت نادرست است";
                    break;
                case 19:
                    errorDescription = "تراکنش را مجددا انجام دهید";
                    break;
                case 25:
                    errorDescription = "رکورد یافت نشد";
                    break;
                case 30:
                    errorDescription = "درخواست داده نامعتبر";
                    break;
                case 31:
                    errorDescription = "خریدار نامعتبر";
                    break;
                case 33:
                    errorDescription = "کارت منقضی شده است";
                    break;
                case 36:
                    errorDescription = "کارت محدود شده است";
                    break;
                case 38:
                    errorDescription = "تعداد دفعات مجاز برای وارد کردن پین تمام  شده است";
                    break;
                case 39:
                    errorDescription = "اطلاعات حساب قابل شناسایی نیست";
                    break;
                case 41:
                    errorDescription = "کارت گم شده";
                    break;
                case 43:
                    errorDescription = "کارت ربوده شده";
                    break;
                case 51:
                    errorDescription = "موجودی کافی نیست";
                    break;
                case 54:
                    errorDescription = "کارت منقضی شده است";
                    break;
                case 55:
                    errorDescription = "پین نادرست است";
                    break;
                case 56:
                    errorDescription = "کارت رکورد قبلی ندارد";
                    break;
                case 57:
                    errorDescription = "سرویس موردنظر روی این کارت فعال نیست";
                    break;
                case 58:
                    errorDescription = "کارت در نرمینال مجاز نیست";
                    break;
                case 61:
                    errorDescription = "خطای مبلغ برداشتی";
                    break;
                case 62:
                    errorDescription = "کارت محدود شده است";
                    break;
                case 66:
                    errorDescription = "حساب غیر فعال است";
                    break;
                case 67:
                    errorDescription = "شماره برداشت محدود شده است";
                    break;
                case 68:
                    errorDescription = "زمان دریافت طولانی شد";
                    break;
                case 75:
                    errorDescription = "تعداد دفعات مجاز برای وارد کردن پسورد تمام  شده است";
                    break;
                case 76:
                    errorDescription = "مقدار مبادله نادرست است";
                    break;
                case 77:
                    errorDescription = "روز کاری نامعتبر";
                    break;
                case 78:
                    errorDescription = "روز کاری نامعتبر";
                    break;
                case 79:
                    errorDescription = "حساب تعریف نشده";
                    break;
                case 80:
                    errorDescription = "خطای داخلی";
                    break;
                case 84:
                    errorDescription = "پاسخی دریافت نشد";
                    break;
                case 90:
                    errorDescription = "لغو در حال انجام است";
                    break;
                case 92:
                    errorDescription = "صادر کننده کارت نامعتبر است";
                    break;
                case 93:
                    errorDescription = "تراکنش به صورت کامل انجام نشد";
                    break;
                case 94:
                    errorDescription = "پیام تکراری است";
                    break;
                case 95:
                    errorDescription = "رمز شما قدیمی است، لطفا رمز جدید خود را وراد کنید";
                    break;
                case 97:
                    errorDescription = "تمام شارژ فروخته شد";
                    break;
                case 98:
                    errorDescription = "شارژ قابل دسترسی نیست";
                    break;
                case 120:
                    errorDescription = "مقدار تراکنش نامعتبر است";
                    break;
                case 121:
                    errorDescription = "رمز ترمینال نامعتبر است";
                    break;
                case 122:
                    errorDescription = "شناسه قبض نامعتبر است";
                    break;
                case 123:
                    errorDescription = "شناسه پرداخت نامعتبر است";
                    break;
                case 124:
                    errorDescription = "داده تراکنش کافی نیست";
                    break;
                case 125:
                    errorDescription = "لغو در حال انجام است";
                    break;
                case 126:
                    errorDescription = "تراکنش یافت نشد";
                    break;
                case 127:
                    errorDescription = "خطای تایم اوت کارتخوان یا دریافت پین";
                    break;
                case 128:
                    errorDescription = "تراکنش توسط کاربر لغو شد";
                    break;
                case 129:
                    errorDescription = "سایر خطاها";
                    break;
                case 130:
                    errorDescription = "کاغذ کارتخوان تمام شده است";
                    break;
                case 131:
                    errorDescription = "مبلغ نامعتبر است";
                    break;
                case 133:
                    errorDescription = "ارتباط کارتخوان قطع شده است";
                    break;
                case 134:
                    errorDescription = "حساب چندگانه نامعتبر";
                    break;
                case 135:
                    errorDescription = "حساب نامعتبر است";
                    break;
                case 136:
                    errorDescription = "ناموفق";
                    break;
                case 137:
                    errorDescription = "انتقال اطلاعات";
                    break;
                case 138:
                    errorDescription = "تراکنش ناقص";
                    break;
                case 139:
                    errorDescription = "خطای ورود";
                    break;
                case 140:
                    errorDescription = "قبلا انجام شده است";
                    break;
                case 161:
                    errorDescription = "موجودی ناکافی";
                    break;
                case 999:
                    errorDescription = "لغو توسط کارتخوان";
                    break;
                case 1000:
                    errorDescription = "سایر خطاها";
                    break;
                // The fallback text comes from the SDK reply rather than from this table.
                default:
                    errorDescription = response.ErrorMessage;
                    break;
            }
            // Pos_DataRecieved calls this only when the reply has HasError set.
            return errorDescription;
        }
    }
}
