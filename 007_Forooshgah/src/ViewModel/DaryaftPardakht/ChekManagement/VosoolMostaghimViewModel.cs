/*
 * Dialog view model for a VosoolMostaghimTransaction, with no account list. Save checks IsValid:
 * if it is false, the errors are shown and the dialog stays open; if it is true, DialogResult
 * becomes OK and the host is asked to close. Close sets Cancel and asks to close.
 */
using Forooshgah.Helper;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Mercury.Framework;
using System;
using System.Windows.Forms;

namespace Forooshgah.ViewModel.DaryaftPardakht.ChekManagement
{
    public class VosoolMostaghimViewModel : ViewModel, IWindowsDialogViewModel
    {
        VosoolMostaghimTransaction _vosoolMostaghimTransaction;
        public override bool HasPermission => true;

        public VosoolMostaghimViewModel()
        {
            _vosoolMostaghimTransaction = new VosoolMostaghimTransaction();
            // Run once at construction so that IsValid holds a value before Save first reads it.
            VosoolMostaghimTransaction.Validate();
            SaveCommand = new FrooshgahRelayCommand(VosoolMostaghimCheckSaveAction);
            CloseCommand = new FrooshgahRelayCommand(VosoolMostaghimCheckCloseAction);
        }

        public VosoolMostaghimTransaction VosoolMostaghimTransaction { get => _vosoolMostaghimTransaction; set => Set(ref _vosoolMostaghimTransaction, value); }
        public FrooshgahRelayCommand SaveCommand { get; set; }
        void VosoolMostaghimCheckSaveAction(object obj)
        {
            if (!VosoolMostaghimTransaction.IsValid)
            {
                PersianRadWindow.ShowErrors(VosoolMostaghimTransaction);
                return;
            }
            // Assigned before the event so the host's handler reads OK.
            DialogResult = DialogResult.OK;
            RequestCloseDialog?.Invoke(this, null);
        }
        public FrooshgahRelayCommand CloseCommand { get; set; }
        void VosoolMostaghimCheckCloseAction(object obj)
        {
            DialogResult = DialogResult.Cancel;
            // Cancel is set whatever state the transaction is in.
            RequestCloseDialog?.Invoke(this, null);
        }
        public event EventHandler RequestCloseDialog;
        public DialogResult DialogResult { get; private set; }
    }
}
