/*
 * Dialog view model for a VagozariTransaction that also offers the bank accounts to choose from.
 * Save accepts the transaction only when it is valid and closes with OK; otherwise it shows the
 * errors and the dialog stays open. Close closes with Cancel. DialogResult is always assigned
 * before RequestCloseDialog is raised.
 */
using Forooshgah.Helper;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Mercury.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Forooshgah.ViewModel.DaryaftPardakht.ChekManagement
{
    public class VagozarViewModel : ViewModel, IWindowsDialogViewModel
    {
        VagozariTransaction _vagozariTransaction;
        public override bool HasPermission => true;
        public VagozarViewModel()
        {
            _vagozariTransaction = new VagozariTransaction();
            // Validating before any input makes IsValid reflect the new transaction from the
            // start.
            VagozariTransaction.Validate();
            // ToList copies the accounts once, so accounts added later appear only in a newly
            // created view model.
            HesabBankiList = ForooshgahContext.HesabBanki.ToList();
            SaveCommand = new FrooshgahRelayCommand(VagozarCheckSaveAction);
            CloseCommand = new FrooshgahRelayCommand(VagozarCheckCloseAction);
        }
        public List<HesabBanki> HesabBankiList { get; set; }
        public VagozariTransaction VagozariTransaction { get => _vagozariTransaction; set => Set(ref _vagozariTransaction, value); }
        public FrooshgahRelayCommand SaveCommand { get; set; }
        void VagozarCheckSaveAction(object obj)
        {
            if (!VagozariTransaction.IsValid)
            {
                PersianRadWindow.ShowErrors(VagozariTransaction);
                return;
            }
            DialogResult = DialogResult.OK;
            // Closing happens only on this path; an invalid transaction returned above.
            RequestCloseDialog?.Invoke(this, null);
        }
        public FrooshgahRelayCommand CloseCommand { get; set; }
        void VagozarCheckCloseAction(object obj)
        {
            DialogResult = DialogResult.Cancel;
            RequestCloseDialog?.Invoke(this, null);
        }
        public event EventHandler RequestCloseDialog;
        public DialogResult DialogResult { get; private set; }
    }
}
