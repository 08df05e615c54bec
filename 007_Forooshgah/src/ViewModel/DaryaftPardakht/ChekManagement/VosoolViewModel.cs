/*
 * Dialog view model for a VosoolTransaction. It can be opened with a bank account fixed in
 * advance, or with the choice left to the user from HesabBankiList. Save accepts only a valid
 * transaction and closes with OK; otherwise it shows the errors. Close closes with Cancel.
 * DialogResult is set before RequestCloseDialog is raised.
 */
using Forooshgah.Helper;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Mercury.Framework;
using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Forooshgah.ViewModel.DaryaftPardakht.ChekManagement
{
    public class VosoolViewModel : ViewModel, IWindowsDialogViewModel
    {
        VosoolTransaction _vosoolTransaction;
        public override bool HasPermission => true;
        public VosoolViewModel(HesabBanki hesabBanki)
        {
            _vosoolTransaction = new VosoolTransaction();
            // A non-null account is preset and marked read-only. A null one leaves the account for
            // the user to choose, and HesabBankiIsReadOnly stays false.
            if (hesabBanki != null)
            {
                HesabBankiIsReadOnly = true;
                _vosoolTransaction.HesabBanki = hesabBanki;
            }
            // Runs after the account is assigned, so a preset account counts toward the first
            // validity check.
            VosoolTransaction.Validate();
            // ToList copies the accounts once, when the view model is built.
            HesabBankiList = ForooshgahContext.HesabBanki.ToList();
            SaveCommand = new FrooshgahRelayCommand(VosoolCheckSaveAction);
            CloseCommand = new FrooshgahRelayCommand(VosoolCheckCloseAction);
        }

        public bool HesabBankiIsReadOnly { get; set; }
        public List<HesabBanki> HesabBankiList { get; set; }
        public VosoolTransaction VosoolTransaction { get => _vosoolTransaction; set => Set(ref _vosoolTransaction, value); }
        public FrooshgahRelayCommand SaveCommand { get; set; }
        void VosoolCheckSaveAction(object obj)
        {
            if (!VosoolTransaction.IsValid)
            {
                PersianRadWindow.ShowErrors(VosoolTransaction);
                return;
            }
            DialogResult = DialogResult.OK;
            RequestCloseDialog?.Invoke(this, null);
        }
        public FrooshgahRelayCommand CloseCommand { get; set; }
        void VosoolCheckCloseAction(object obj)
        {
            DialogResult = DialogResult.Cancel;
            RequestCloseDialog?.Invoke(this, null);
        }
        public event EventHandler RequestCloseDialog;
        public DialogResult DialogResult { get; private set; }
    }
}
