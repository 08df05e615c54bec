/*
 * Backs a three-button confirmation dialog. The constructor stores the labels and the message and
 * wires one command per button. Each command records a DialogResult and then raises
 * RequestCloseDialog, so the host can close the window and read the result. A button is available
 * only when its label is non-null. The result stays Cancel until a command runs, so a dialog
 * closed by other means reads as Cancel.
 */
using System;
using Forooshgah.Service;
using Forooshgah.UIModel;
using System.Windows.Forms;

namespace Forooshgah.ViewModel.Dialog
{
    public class ConfirmViewModel : ViewModel, IWindowsDialogViewModel
    {
        public override bool HasPermission => true;
        public event EventHandler RequestCloseDialog;
        public DialogResult DialogResult { get; private set; }
        public string YesLabel { get; }
        public string NoLabel { get; }
        public string CancelLabel { get; }
        public string Message { get; }
        public bool CancelAvailable { get; set; }
        public bool YesAvailable { get; set; }
        public bool NoAvailable { get; set; }

        /// <summary>
        /// Supplies fixed default labels for all three buttons and a default message, so every
        /// button is available.
        /// </summary>
        public ConfirmViewModel() : this("بله", "خیر", "انصراف", "آیا تغییرات را ذخیره میکنید؟")
        {

        }

        public ConfirmViewModel(string yesLabel, string noLabel, string cancelLabel, string message)
        {
            // Starts as Cancel so a dialog dismissed without a button click reports Cancel.
            this.DialogResult = DialogResult.Cancel;
            // Passing null for a label hides that button; an empty string still counts as
            // available.
            this.CancelAvailable = cancelLabel != null;
            this.YesAvailable = yesLabel != null;
            this.NoAvailable = noLabel != null;
            this.YesLabel = yesLabel;
            this.NoLabel = noLabel;
            this.CancelLabel = cancelLabel;
            this.Message = message;
            CancelCommand = new FrooshgahRelayCommand(ClickOnCancelButtonOfConfirmAction);
            NoCommand = new FrooshgahRelayCommand(ClickOnNoButtonOfConfirmAction);
            YesCommand = new FrooshgahRelayCommand(ClickOnYesButtonOfConfirmAction);
        }
        #region CancelCommand

        public FrooshgahRelayCommand CancelCommand { get; set; }
        #endregion

        #region NoCommand

        public FrooshgahRelayCommand NoCommand { get; set; }
        #endregion

        #region YesCommand

        public FrooshgahRelayCommand YesCommand { get; set; }

        #endregion

        #region Command Action

        void ClickOnCancelButtonOfConfirmAction(object obj)
        {
            this.DialogResult = DialogResult.Cancel;
            this.OnRequestCloseDialog();
        }
        void ClickOnNoButtonOfConfirmAction(object obj)
        {
            this.DialogResult = DialogResult.No;
            this.OnRequestCloseDialog();
        }
        void ClickOnYesButtonOfConfirmAction(object obj)
        {
            this.DialogResult = DialogResult.Yes;
            this.OnRequestCloseDialog();
        }



        #endregion
        #region Event
        /// <summary>
        /// Each action sets DialogResult before calling this, because handlers read it when the
        /// dialog closes. If no handler is attached, nothing is raised.
        /// </summary>
        private void OnRequestCloseDialog()
        {
            this.RequestCloseDialog?.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }
}
