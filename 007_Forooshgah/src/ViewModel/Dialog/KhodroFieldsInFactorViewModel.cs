/*
 * Drives a modal dialog that edits one MojoodiAnbar item in place. The constructor opens an edit
 * with BeginChanges. The save command validates the item, accepts the edit and sets OK. The close
 * command cancels the edit and sets Cancel. Both paths end by raising RequestCloseDialog, so the
 * host should read DialogResult only after that event.
 */
using System;
using System.Windows.Forms;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Mercury.Framework;

namespace Forooshgah.ViewModel.Dialog
{
    class KhodroFieldsInFactorViewModel : ViewModel, IWindowsDialogViewModel
    {
        #region Properties

        public override bool HasPermission => true;

        #endregion


        #region Data Members
        private DateTime? _chekDate;
        private MojoodiAnbar _currentMojoodiAnbar;
        public event EventHandler RequestCloseDialog;
        public DialogResult DialogResult { get; private set; }
        #endregion

        #region Constructor

        public KhodroFieldsInFactorViewModel(MojoodiAnbar mojoodiAnbar)
        {
            _currentMojoodiAnbar = mojoodiAnbar;
            Initialize();
        }
        #endregion

        #region Methods
        private void Initialize()
        {
            // Starts as None, so a host that reads it before either command runs sees no decision.
            DialogResult = DialogResult.None;
            SaveCommand = new FrooshgahRelayCommand(SaveKhodroFieldsInFactorAction);
            CloseCommand = new FrooshgahRelayCommand(CloseKhodroFieldsInFactorAction);
            // The item must already be assigned here; the later AcceptChanges in save or
            // CancelChanges in close ends this edit.
            _currentMojoodiAnbar.BeginChanges();
        }

        #endregion

        public MojoodiAnbar CurrentMojoodiAnbar
        {
            get { return _currentMojoodiAnbar; }
            set
            {
                Set(ref _currentMojoodiAnbar, value, "CurrentMojoodiAnbar");
            }
        }
        #region SaveCommand
        public FrooshgahRelayCommand SaveCommand { get; set; }
        private void SaveKhodroFieldsInFactorAction(object obj)
        {
            // If validation fails, the dialog stays open, DialogResult keeps its previous value,
            // and the edit stays pending so the user can correct it and save again.
            _currentMojoodiAnbar.Validate();
            if (!_currentMojoodiAnbar.IsValid)
            {
                Helper.PersianRadWindow.SaveError(_currentMojoodiAnbar);
                return;
            }
            _currentMojoodiAnbar.AcceptChanges();
            // Set before the close event is raised so that handlers already see OK.
            DialogResult = DialogResult.OK;
            OnRequestCloseDialog();
        }
        private void OnRequestCloseDialog()
        {
            // If nothing subscribes, the call does nothing and the dialog does not close.
            RequestCloseDialog?.Invoke(this, null);
        }

        #endregion

        #region CloseCommand
        public FrooshgahRelayCommand CloseCommand { get; set; }
        private void CloseKhodroFieldsInFactorAction(object obj)
        {
            _currentMojoodiAnbar.CancelChanges();
            DialogResult = DialogResult.Cancel;
            OnRequestCloseDialog();
        }
        #endregion
    }
}
