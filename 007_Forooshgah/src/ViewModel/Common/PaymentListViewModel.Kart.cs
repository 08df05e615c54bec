/*
 * KartCommand asks a KartKhanService for a purchase of the current Mandeh. The service's
 * ResponseEvent later adds a KartBeKart row carrying the returned amount and reference number, or
 * shows the terminal's error.
 */
using Forooshgah.Helper;
using Forooshgah.Service;
using Forooshgah.UIModel;
using PosManager;

namespace Forooshgah.ViewModel.Common
{
    /// <summary>Card payments through the cashier's card reader (KartKhanService).</summary>
    public partial class PaymentListViewModel
    {
        KartKhanService _kartKhanService;
        FrooshgahRelayCommand _kartCommand;

        public FrooshgahRelayCommand KartCommand => _kartCommand ?? (_kartCommand = new FrooshgahRelayCommand(KartAction));

        void KartAction(object obj)
        {
            // The service is created on first use and then kept, so the response handler is
            // subscribed only once no matter how many times the command runs.
            if (_kartKhanService == null)
            {
                _kartKhanService = new KartKhanService();
                _kartKhanService.ResponseEvent += KartKhanService_ResponseEvent;
            }
            _kartKhanService.PurchaseAsync(Mandeh);
        }

        /// <summary>A paid purchase becomes a card row; a refused one shows the terminal's error.</summary>
        void KartKhanService_ResponseEvent(PosType posType, Response response)
        {
            if (!response.Success)
            {
                PersianRadWindow.Error(response.ErrorDescription ?? "پرداخت با کارت خوان انجام نشد");
                return;
            }
            // Add drops the row when the returned amount is zero or less.
            Add(new KartBeKart { Mablagh = response.Amount, KartKhan = _kartKhanService.DefaultKartKhan, ShomarehPeygiri = response.ReferenseNumber });
        }
    }
}
