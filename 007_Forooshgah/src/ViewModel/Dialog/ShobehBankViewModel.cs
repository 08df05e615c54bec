/*
 * Edits a ShobehBank record in a dialog with cascading Keshvar, Ostan and Shahr pickers. The
 * constructor either creates a new record or wraps the given one, preselects Ostan and Keshvar
 * from its Shahr, validates it and calls BeginChanges. Save validates and calls AcceptChanges,
 * while Close calls CancelChanges. Each then raises RequestCloseDialog with OK or Cancel
 * respectively. Changing SelectedKeshvar or SelectedOstan announces the dependent list, whose
 * getter queries ForooshgahContext again on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Forooshgah.Helper;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Mercury.Framework;

namespace Forooshgah.ViewModel.Dialog
{
    public class ShobehBankViewModel : ViewModel, IWindowsDialogViewModel
    {
        public override bool HasPermission => true;
        #region Property

        private ShobehBank _currentShobehBank;
        private Keshvar _selectedKeshvar;
        private Ostan _selectedOstan;

        #endregion

        public event EventHandler RequestCloseDialog;

        public DialogResult DialogResult { get; private set; }

        public ShobehBankViewModel(ShobehBank shobehBank)
        {
            // Stays None until Save succeeds or Close runs; a failed Save leaves it None and the
            // dialog open.
            this.DialogResult = DialogResult.None;
            SaveCommand = new FrooshgahRelayCommand(SaveShobehBankAction);
            CloseCommand = new FrooshgahRelayCommand(CloseShobehBankAction);
            if (shobehBank == null)
            {
                _currentShobehBank = new ShobehBank();
                CurrentShobehBank.AfterCreation();
            }
            else
            {
                _currentShobehBank = shobehBank;
                // Backing fields are set directly, so no change notice is raised during
                // construction. The Keshvar is looked up by ID in ForooshgahContext, the same
                // source KeshvarList draws from.
                if (shobehBank.Shahr != null)
                {
                    _selectedOstan = shobehBank.Shahr.Ostan;
                    if (SelectedOstan?.Keshvar != null)
                        _selectedKeshvar = ForooshgahContext.Keshvar.FirstOrDefault(keshvar => keshvar.ID == SelectedOstan.Keshvar.ID);
                }
            }
            // Validate runs for both new and existing records before BeginChanges. BeginChanges
            // pairs with AcceptChanges in Save and CancelChanges in Close.
            CurrentShobehBank.Validate();
            CurrentShobehBank.BeginChanges();
        }

        public ShobehBank CurrentShobehBank
        {
            get => _currentShobehBank;

            set => Set(ref _currentShobehBank, value);
        }

        #region Save Command

        public FrooshgahRelayCommand SaveCommand { get; set; }

        void SaveShobehBankAction(object obj)
        {
            _currentShobehBank.Validate();
            if (_currentShobehBank.IsValid)
            {
                _currentShobehBank.AcceptChanges();
                DialogResult = DialogResult.OK;
                RequestCloseDialog?.Invoke(this, null);
            }
            else
            {
                PersianRadWindow.SaveError(_currentShobehBank);
            }
        }

        #endregion

        #region Close Command

        public FrooshgahRelayCommand CloseCommand { get; set; }

        #endregion

        #region Lists

        public List<Keshvar> KeshvarList => ForooshgahContext.Keshvar.OrderBy(item => item.Nam).ToList();

        /// <summary>
        /// Null until a Keshvar is selected; otherwise holds the Ostan items whose KeshvarID
        /// matches, ordered by Nam. The list is rebuilt on every read.
        /// </summary>
        public List<Ostan> OstanList => _selectedKeshvar is null ? null : ForooshgahContext.Ostan.Where(item => item.KeshvarID == _selectedKeshvar.ID).OrderBy(item => item.Nam).ToList();

        public List<Shahr> ShahrList => _selectedOstan is null ? null : ForooshgahContext.Shahr.Where(item => item.OstanID == _selectedOstan.ID).OrderBy(item => item.Nam).ToList();

        #endregion Lists

        public Keshvar SelectedKeshvar
        {
            get => _selectedKeshvar;
            set
            {
                // Set reports whether the value changed, so OstanList is announced again only on a
                // real change.
                if (Set(ref _selectedKeshvar, value))
                    RaisePropertyChanged(nameof(OstanList));
            }
        }

        public Ostan SelectedOstan
        {
            get => _selectedOstan;
            set
            {
                if (Set(ref _selectedOstan, value))
                    RaisePropertyChanged(nameof(ShahrList));
            }
        }

        /// <summary>
        /// Discards edits through CancelChanges and reports Cancel whether or not the record is
        /// valid.
        /// </summary>
        void CloseShobehBankAction(object obj)
        {
            this._currentShobehBank.CancelChanges();
            this.DialogResult = DialogResult.Cancel;
            this.RequestCloseDialog?.Invoke(this, null);
        }


    }
}
