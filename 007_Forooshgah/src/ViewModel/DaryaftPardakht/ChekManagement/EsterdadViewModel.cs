/*
 * Dialog view model for entering an EsterdadTransaction. Save closes with OK only when the
 * transaction is valid; otherwise it shows the errors and the dialog stays open. Close always
 * closes with Cancel. Both actions set DialogResult before raising RequestCloseDialog, so the
 * dialog host can read the final result inside its handler.
 */
using Forooshgah.Helper;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Mercury.Framework;
using System;
using System.Windows.Forms;

namespace Forooshgah.ViewModel.DaryaftPardakht.ChekManagement
{
    public class EsterdadViewModel : ViewModel, IWindowsDialogViewModel
    {
        EsterdadTransaction _esterdadTransaction;
        public override bool HasPermission => true;
        public EsterdadViewModel()
        {
            _esterdadTransaction = new EsterdadTransaction();
            // Validating at once makes IsValid and the error list describe the new transaction
            // before the first save.
            EsterdadTransaction.Validate();
            SaveCommand = new FrooshgahRelayCommand(EsterdadCheckSaveAction);
            CloseCommand = new FrooshgahRelayCommand(EsterdadCheckCloseAction);
        }

        public EsterdadTransaction EsterdadTransaction { get => _esterdadTransaction; set => Set(ref _esterdadTransaction, value); }
        public FrooshgahRelayCommand SaveCommand { get; set; }
        void EsterdadCheckSaveAction(object obj)
        {
            if (!EsterdadTransaction.IsValid)
            {
                PersianRadWindow.ShowErrors(EsterdadTransaction);
                return;
            }
            DialogResult = DialogResult.OK;
            // Raised only when the transaction is valid; an invalid one returns above with the
            // dialog still open.
            RequestCloseDialog?.Invoke(this, null);
        }
        public FrooshgahRelayCommand CloseCommand { get; set; }
        void EsterdadCheckCloseAction(object obj)
        {
            DialogResult = DialogResult.Cancel;
            RequestCloseDialog?.Invoke(this, null);
        }
        public event EventHandler RequestCloseDialog;
        public DialogResult DialogResult { get; private set; }
    }
}
