/*
 * Shows a view model in a dialog window and lets it close the dialog. A view model that implements
 * IDialogResultVMHelper is subscribed when it becomes the data context, and its close request sets
 * DialogResult unless the window has already closed. Escape closes a closable window, and other
 * unrepeated keys go to the view model first. A button opens a virtual keyboard window under this
 * one and restores this window's height when the keyboard closes.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Forooshgah.Helper;
using Forooshgah.Service;
using Forooshgah.ViewModel;
using Telerik.Windows.Controls;

namespace Forooshgah.View.Dialog
{
    /// <summary>
    ///     Interaction logic for WindowDialog.xaml
    /// </summary>
    public partial class WindowDialog
    {
        /// <summary>
        /// Set by the Closed handler so that later close requests leave DialogResult untouched.
        /// </summary>
        bool _isClosed;
        public WindowDialog()
        {
            this.InitializeComponent();
            this.Closed += DialogWindowClosed;
        }

        

       
        private void DialogWindowClosed(object sender, EventArgs e)
        {
            _isClosed = true;
        }

        private void DialogPresenterDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var vm = e.NewValue;

            // Only IDialogResultVMHelper view models can close the dialog. The handler is wrapped
            // by MakeWeak, which gets a lambda that detaches it again.
            if (vm is IDialogResultVMHelper helper)
                helper.RequestCloseDialog += EventHandlerUtils.MakeWeak<RequestCloseDialogEventArgs>(
                    this.DialogResultTrueEvent, eh => helper.RequestCloseDialog -= eh);

        }

        void DialogResultTrueEvent(object sender, RequestCloseDialogEventArgs eventargs)
        {
            if (_isClosed)
            {
                return;
            }
            this.DialogResult = eventargs.DialogResult;
        }

        private void RadWindow_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void WindowDialog_OnKeyUp(object sender, KeyEventArgs e)
        {
            //اگر کلید اسکیپ فشرده شده است
            if (e.Key == Key.Escape)
            {
                //اگر پنجره قابل بستن است
                if (this.CanClose)
                {
                    //بستن پنجره
                    this.Close();
                    e.Handled = true;
                    return;
                }
           }
        }
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            // Auto-repeated keys skip the view model. When KeyPressed returns true, the key counts
            // as consumed and the Arabic character fix is skipped.
            if (e.IsRepeat == false)
            {
                if ((DataContext as ViewModel.ViewModel)?.KeyPressed(e) == true)
                {
                    return;
                }
            }
            KeyEventUtility.FixArabicCharacters(e);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // A non-null field means a keyboard window is already open, so another click opens
            // nothing.
            if (virtualKeyboardViewModel == null)
            {
                this.Top = 0;
                var height = ActualHeight;
                heightBeforeOpenKeyboard = ActualHeight;
                // Example: with the main window 900 high and this dialog 800, 800 + 200 > 900, so
                // Height becomes 700.
                if (ActualHeight + 200 > Application.Current.MainWindow.Height)
                {
                    height = Height = Application.Current.MainWindow.Height - 200;
                }
                virtualKeyboardViewModel = new VirtualKeyboardViewModel(VirtualKeyboardViewModel.LanguageEnum.English);
                var windowDialogService = new WindowDialogService();
                // Left - 400 + ActualWidth / 2 centres the 800-wide keyboard under the dialog.
                // Because Top is 0, y is the dialog's bottom edge.
                var x = Left - 400 + ActualWidth / 2;
                var y = Top + height;
                windowDialogService.Show("صفحه کلید مجازی", virtualKeyboardViewModel, 800, 200,x,y, VirtualKeyboardFormClosedEventHandler, false);
            }
        }

        VirtualKeyboardViewModel virtualKeyboardViewModel;
        double heightBeforeOpenKeyboard;
        private void VirtualKeyboardFormClosedEventHandler(object sender, WindowClosedEventArgs windowClosedEventArgs)
        {
            this.virtualKeyboardViewModel = null;
            this.Height = heightBeforeOpenKeyboard;
        }


        public bool KeyboardIconVisibility
        {
            get
            {
                return KeyboardStackPanel.Visibility != Visibility.Collapsed;
            }
            set
            {
                KeyboardStackPanel.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
    public class RequestCloseDialogEventArgs : EventArgs
    {
        public RequestCloseDialogEventArgs(bool dialogresult)
        {
            this.DialogResult = dialogresult;
        }

        public bool DialogResult { get; set; }
    }
}
