/*
 * Backs a dialog for entering a TakhfifNaghdi record. Without a record it creates one of kind
 * NoeVajh.TakhfifNaghdi with Mablagh set to defaultValue; otherwise it edits the given record.
 * Either way it calls BeginChanges. Save stamps SaveDate and validates: on success it calls
 * AcceptChanges, sets OK and raises RequestCloseDialog, and on failure it shows an error window
 * and keeps the dialog open. Close calls CancelChanges and reports Cancel.
 */
using System;
using System.Windows.Forms;
using Forooshgah.Helper;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Mercury.Framework;

namespace Forooshgah.ViewModel.Dialog
{
    class TakhfifNaghdiInFactorViewModel : ViewModel, IWindowsDialogViewModel
    {
        public override bool HasPermission => true;
        #region Property

        private DateTime? _chekDate;
        private TakhfifNaghdi _currentTakhfifNaghdi;


        #endregion

        public event EventHandler RequestCloseDialog;

        public DialogResult DialogResult { get; private set; }

        /// <summary>
        /// defaultValue is used only for a new record. For example, (null, 20000) starts with a
        /// Mablagh of 20000, while a passed-in record keeps its own Mablagh.
        /// </summary>
        public TakhfifNaghdiInFactorViewModel(TakhfifNaghdi naghdi=null, decimal defaultValue=0)
        {
            this.DialogResult = DialogResult.None;
            SaveCommand = new FrooshgahRelayCommand(SaveTakhfifNaghdiInFactorAction);
            CloseCommand = new FrooshgahRelayCommand(CloseTakhfifNaghdiInFactorAction);
            if (naghdi == null)
            {
                CurrentTakhfifNaghdi = new TakhfifNaghdi();
                _currentTakhfifNaghdi.NoeVajh = NoeVajh.TakhfifNaghdi;
                CurrentTakhfifNaghdi.Mablagh = defaultValue;
                
            }
            else
            {
                CurrentTakhfifNaghdi = naghdi;
            }
            CurrentTakhfifNaghdi.BeginChanges();

        }

        public TakhfifNaghdi CurrentTakhfifNaghdi
        {
            get => _currentTakhfifNaghdi;

            set => Set(ref _currentTakhfifNaghdi, value);
        }
        

        #region Save Command

        public FrooshgahRelayCommand SaveCommand { get; set; }

        void SaveTakhfifNaghdiInFactorAction(object obj)
        {
            // SaveDate is set before Validate, so the check sees the current time, and it stays
            // set even if validation fails.
            _currentTakhfifNaghdi.SaveDate = DateTime.Now;
            _currentTakhfifNaghdi.Validate();
            if (!_currentTakhfifNaghdi.IsValid)
            {
                PersianRadWindow.SaveError(_currentTakhfifNaghdi);
                return;
            }
            _currentTakhfifNaghdi.AcceptChanges();
            DialogResult = DialogResult.OK;
            RequestCloseDialog?.Invoke(this, null);
        }

        #endregion
        #region Close Command

        public FrooshgahRelayCommand CloseCommand { get;  set; }

        #endregion

        void CloseTakhfifNaghdiInFactorAction(object obj)
        {
            this._currentTakhfifNaghdi.CancelChanges();
            this.DialogResult = DialogResult.Cancel;
            this.RequestCloseDialog?.Invoke(this, null);
        }


    }
}
