using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Forooshgah.Helper;
using Forooshgah.Service;
using Forooshgah.UIModel;

namespace Forooshgah.ViewModel.Dialog
{
    /// <summary>A card receipt asked for in the dialog: the reader, the amount and, when already paid, its reference number.</summary>
    public class DaryaftiKartKhan
    {
        public KartKhan KartKhan { get; set; }
        public decimal Mablagh { get; set; }
        public string ShomarehMadrak { get; set; }
    }

    /// <summary>
    /// Dialog for a card receipt on an invoice. DialogResult stays None until a valid save sets OK
    /// or the close command sets Cancel.
    /// </summary>
    public class KartKhanInFactorViewModel : ViewModel, IWindowsDialogViewModel
    {
        DaryaftiKartKhan _currentDaryaftiKartKhan;

        public override bool HasPermission => true;

        public event EventHandler RequestCloseDialog;
        public DialogResult DialogResult { get; private set; }

        /// <summary>
        /// A null receipt becomes a new one on the cashier's default card reader (else the first) for defaultAmount.
        /// </summary>
        public KartKhanInFactorViewModel(DaryaftiKartKhan daryaftiKartKhan = null, decimal defaultAmount = 0, bool amountIsEditable = true)
        {
            DialogResult = DialogResult.None;
            AmountIsEditable = amountIsEditable;
            var userId = ForooshgahContext.LoggedInSandooghdar?.UserID ?? 0;
            KartKhanList = ForooshgahContext.KartKhan.Where(kartKhan => kartKhan.UserID == userId).ToList();
            CurrentDaryaftiKartKhan = daryaftiKartKhan ?? new DaryaftiKartKhan { KartKhan = KartKhanList.FirstOrDefault(kartKhan => kartKhan.PishFarz) ?? KartKhanList.FirstOrDefault(), Mablagh = defaultAmount };
            SaveCommand = new FrooshgahRelayCommand(SaveAction);
            CloseCommand = new FrooshgahRelayCommand(obj => Close(DialogResult.Cancel));
        }

        public bool AmountIsEditable { get; }

        public List<KartKhan> KartKhanList { get; }

        public DaryaftiKartKhan CurrentDaryaftiKartKhan
        {
            get { return _currentDaryaftiKartKhan; }
            set { Set(ref _currentDaryaftiKartKhan, value); }
        }

        public FrooshgahRelayCommand SaveCommand { get; set; }
        public FrooshgahRelayCommand CloseCommand { get; set; }

        void SaveAction(object obj)
        {
            if (CurrentDaryaftiKartKhan.KartKhan == null)
            {
                PersianRadWindow.Error("کارت خوان انتخاب نشده است");
                return;
            }
            if (CurrentDaryaftiKartKhan.Mablagh <= 0)
            {
                PersianRadWindow.Error("مبلغ باید بیشتر از صفر باشد");
                return;
            }
            Close(DialogResult.OK);
        }

        void Close(DialogResult dialogResult)
        {
            DialogResult = dialogResult;
            RequestCloseDialog?.Invoke(this, null);
        }
    }
}
