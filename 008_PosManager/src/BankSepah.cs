/*
 * Runs a purchase on a serial terminal through the Commander POSManager and raises ResponseEvent
 * before PurchaseAsync returns, because Purchase hands back its ResponseBean directly.
 * Initialization happens on first use and is retried on each purchase for as long as Init keeps
 * failing. A failed link produces a Response that carries only a fixed Persian message.
 * GetErrorDescription turns the result's reason code or error code into a message.
 */
using System;
using Commander;
using Commander.Bean;
using AltaDex.Enums;

namespace PosManager
{
    class BankSepah : IPos
    {
        private string portName;
        private string baudRate;
        private int timeout;
        private POSManager _posManager;
        private bool initialized;


        public event ResponseEventDelegate ResponseEvent;

        public bool CancelAvailable { get { return false; } }

        public BankSepah(string portName, string baudRate, int timeout)
        {
            this.portName = portName;
            this.timeout = timeout;
            this.baudRate = baudRate;
        }

        ~BankSepah()
        {
            _posManager = null;
        }

        /// <summary>
        /// Builds a new POSManager on every call and keeps the result of Init. A failed attempt
        /// leaves initialized false, so the next purchase tries again with a new manager.
        /// </summary>
        private void Initialize()
        {
            _posManager = new POSManager();
            
            initialized = _posManager.Init(portName, baudRate, timeout);
        }

        public void PurchaseAsync(decimal amount)
        {
            Response response = new Response();
            if (!initialized)
            {
                Initialize();
            }
            if (initialized)
            {
                // The amount text uses the current culture's format, unlike the invariant
                // formatting that BankSaman and BankShahr use.
                ResponseBean purchaseResult = _posManager.Purchase(amount.ToString(), "", CodePages.Farsi_ISIRI_4873_Standard__32, PrintTypes.Popup);
                response.ErrorCode = purchaseResult.ErrorCode;
                response.ErrorDescription = GetErrorDescription(purchaseResult);

                if (purchaseResult.TransactionInfo != null)
                {
                    // Success requires the library's success flag, a reason code of "00" and a
                    // non-empty RRN. The RRN also fills both the reference number and the tracking
                    // number below.
                    response.Success = purchaseResult.Success && purchaseResult.TransactionInfo.ReasonCode == "00" && purchaseResult.TransactionInfo.RRN != "";
                    // decimal.Parse throws on a non-numeric amount; the façade then answers with the
                    // error.
                    response.Amount = decimal.Parse(purchaseResult.TransactionInfo.Amount);
                    response.CardNumber = purchaseResult.TransactionInfo.PAN;
                    response.DateTime = purchaseResult.TransactionInfo.TransactionDateTime;
                    response.ReferenseNumber = purchaseResult.TransactionInfo.RRN;
                    response.TrackingNumber = purchaseResult.TransactionInfo.RRN;
                    response.TerminalNumber = purchaseResult.TransactionInfo.TerminalCode;
                }
            }
            else
            {
                response.ErrorDescription = "ارتباط با کارت خوان برقرار نشد ، لطفا تنظیمات و ارتباط را چک کنید";
            }
            ResponseEvent(PosType.BankSepah, response);
        }

        /// <summary>
        /// The reason-code table applies only when the library reports success with error code 0
        /// but a reason code other than "00". Every other case, an approved "00" result included,
        /// gets the same general message, so callers must check Success rather than the
        /// description.
        /// </summary>
        public string GetErrorDescription(ResponseBean response)
        {
            string errorDescription = "";

            if (response.Success && response.ErrorCode == 0 && response.TransactionInfo != null && response.TransactionInfo.ReasonCode != "00")
            {
                switch (int.Parse(response.TransactionInfo.ReasonCode))
                {
                    case 3:
                        errorDescription = "از انجام تراکنش صرفنظر شد";
                        break;
                    case 65:
                        errorDescription = "کلمه عبور اشتباه وارد شده است";
                        break;
                    default:
                        errorDescription = "مشکلی در پرداخت با دستگاه به وجود آمده است";
                        break;
                };

            }
            else
                switch (response.ErrorCode)
                {
                    default:
                        errorDescription = "مشکلی در پرداخت با دستگاه به وجود آمده است";
                        break;
                };
            return errorDescription;
        }

        public bool CancelPurchase()
        {
            return false;
        }
    }
}
