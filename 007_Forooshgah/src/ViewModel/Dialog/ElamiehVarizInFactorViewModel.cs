/*
 * Backs a dialog that edits one ElamiehVarizYaBardasht record, either one passed in or a new one
 * prefilled from the active bank accounts and a default amount. Save rejects a record with no
 * account or one that fails validation, otherwise accepts changes, sets DialogResult to OK and
 * raises RequestCloseDialog. Close reports Cancel and raises the same event. Choosing a HesabBanki
 * copies it onto the record and locks further account changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Forms;
using Forooshgah.Service;
using Forooshgah.UIModel;
using GalaSoft.MvvmLight.CommandWpf;
using Forooshgah.Helper;
using Mercury.Framework;

namespace Forooshgah.ViewModel.Dialog
{
    public class ElamiehVarizInFactorViewModel : ViewModel, IWindowsDialogViewModel
    {
        private bool _hesabBankiIsChangable;
        public override bool HasPermission
        {
            get { return true; }
        }

        public event EventHandler RequestCloseDialog;
        public DialogResult DialogResult { get; private set; }


        /// <summary>
        /// With no record passed, a new one gets its NoeVajh set, the first HesabBankiList entry as
        /// ShomarehHesabMa (left null if the list is empty) and defaultAmount as Mablagh. A passed
        /// record is used as is. Validate runs either way, so the form opens showing current
        /// errors.
        /// </summary>
        public ElamiehVarizInFactorViewModel(ElamiehVarizYaBardasht elamiehVariz = null, decimal defaultAmount = 0)
        {
            HesabBankiIsChangable = true;
            DialogResult = DialogResult.None;
            SaveCommand = new FrooshgahRelayCommand(SaveElamiehVarizInFactorAction);
            CloseCommand = new FrooshgahRelayCommand(CloseElamiehVarizInFactorAction);

            // Loaded before the record is built because the new-record branch reads its first
            // item.
            HesabBankiList = ForooshgahContext.HesabBankiFaal.ToList();

            if (elamiehVariz == null)
            {
                CurrentElamiehVariz = new ElamiehVarizYaBardasht();
                CurrentElamiehVariz.NoeVajh = NoeVajh.COA_PayDashts_DScrq;
                if (HesabBankiList.Count > 0)
                {
                    CurrentElamiehVariz.ShomarehHesabMa = HesabBankiList[0];
                }
                CurrentElamiehVariz.Mablagh = defaultAmount;
            }
            else
            {
                CurrentElamiehVariz = elamiehVariz;
            }

            CurrentElamiehVariz.Validate();
        }

        private HesabBanki _hesabBanki;
        private ElamiehVarizYaBardasht _currentElamiehVariz;
        private List<HesabBanki> _hesabBankiList;

        public bool HesabBankiIsChangable
        {
            get
            {
                return _hesabBankiIsChangable;
            }
            set { Set(ref _hesabBankiIsChangable, value); }
        }

        public HesabBanki HesabBanki
        {
            get
            {
                return _hesabBanki;
            }
            // A null value only clears the field. A non-null one also overwrites the record's
            // account and sets HesabBankiIsChangable to false, and nothing in this class sets it
            // back to true.
            set
            {
                _hesabBanki = value;

                if (value != null)
                {
                    CurrentElamiehVariz.ShomarehHesabMa = value;
                    HesabBankiIsChangable = false;
                }

                RaisePropertyChanged("HesabBanki");
                // Raised by hand because the record object itself is unchanged and only its
                // ShomarehHesabMa differs.
                RaisePropertyChanged("CurrentElamiehVariz");
            }
        }
        public ElamiehVarizYaBardasht CurrentElamiehVariz
        {
            get
            {
                return _currentElamiehVariz;
            }

            set
            {
                Set(ref _currentElamiehVariz, value);
            }

        }
        public List<HesabBanki> HesabBankiList
        {
            get
            {
                return _hesabBankiList;
            }

            set
            {
                Set(ref _hesabBankiList, value);
            }
        }

        public FrooshgahRelayCommand SaveCommand { get; set; }
        private void SaveElamiehVarizInFactorAction(object obj)
        {
            CurrentElamiehVariz.BeginChanges();

            // A missing account gets its own message before general validation runs.
            if (CurrentElamiehVariz.ShomarehHesabMa == null)
            {
                PersianRadWindow.Error("شماره حساب موجود نمی باشد.");
                return;
            }

            CurrentElamiehVariz.Validate();
            if (!CurrentElamiehVariz.IsValid)
            {
                PersianRadWindow.SaveError(CurrentElamiehVariz);
                return;
            }

            // The record is accepted and the dialog closes with OK only after both checks pass.
            CurrentElamiehVariz.AcceptChanges();
            DialogResult = DialogResult.OK;
            RequestCloseDialog?.Invoke(this, null);
        }

        public FrooshgahRelayCommand CloseCommand { get; set; }
        private void CloseElamiehVarizInFactorAction(object obj)
        {
            // With a null argument, CancelChanges is not called, so edits on the record are not
            // rolled back here.
            if (obj != null)
            {
                CurrentElamiehVariz.CancelChanges();
            }

            DialogResult = DialogResult.Cancel;
            RequestCloseDialog?.Invoke(this, null);
        }
    }
}
