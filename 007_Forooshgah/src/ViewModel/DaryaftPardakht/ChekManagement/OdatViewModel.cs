/*
 * Dialog view model for an OdatTransaction with the same flow as the other check dialogs. While
 * IsValid is false, Save shows the PersianRadWindow errors and returns early. Otherwise it sets
 * DialogResult to OK and asks the host to close. Close sets Cancel and asks to close.
 */
using Forooshgah.Helper;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Mercury.Framework;
using System;
using System.Windows.Forms;

namespace Forooshgah.ViewModel.DaryaftPardakht.ChekManagement
{
    public class OdatViewModel : ViewModel, IWindowsDialogViewModel
    {
        OdatTransaction _odatTransaction;
        public override bool HasPermission => true;
        public OdatViewModel()
        {
            _odatTransaction = new OdatTransaction();
            // Validated here so that IsValid already has a value when Save is first pressed,
            // because Save reads IsValid without validating again.
            OdatTransaction.Validate();
            SaveCommand = new FrooshgahRelayCommand(CheckOdatSaveAction);
            CloseCommand = new FrooshgahRelayCommand(CheckOdatCloseAction);
        }

        public OdatTransaction OdatTransaction { get => _odatTransaction; set => Set(ref _odatTransaction, value); }
        public FrooshgahRelayCommand SaveCommand { get; set; }
        void CheckOdatSaveAction(object obj)
        {
            if (!OdatTransaction.IsValid)
            {
                PersianRadWindow.ShowErrors(OdatTransaction);
                return;
            }
            DialogResult = DialogResult.OK;
            RequestCloseDialog?.Invoke(this, null);
        }
        public FrooshgahRelayCommand CloseCommand { get; set; }
        void CheckOdatCloseAction(object obj)
        {
            DialogResult = DialogResult.Cancel;
            // DialogResult is set first, so a handler of the event sees Cancel.
            RequestCloseDialog?.Invoke(this, null);
        }
        public event EventHandler RequestCloseDialog;
        public DialogResult DialogResult { get; private set; }
    }
}
