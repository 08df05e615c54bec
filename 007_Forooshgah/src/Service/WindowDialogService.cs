/*
 * Opens dialogs in three ways: a modal WindowDialog owned by the active window, a modeless one,
 * and one shared customer-display window on a second screen. The modal path checks permission,
 * dims the main window through MainWindowViewModel.HasOverlay and keeps a static count so the
 * overlay lifts only when the last modal dialog closes. The view model closes its dialog by
 * raising RequestCloseDialog and supplies the returned DialogResult.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Mercury.Framework;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Forooshgah.View;
using Forooshgah.View.Dialog;
using Forooshgah.ViewModel;
using Forooshgah.ViewModel.Dialog;
using Forooshgah.ViewModel.KharidForoosh;


namespace Forooshgah.Service
{
    class WindowDialogService
    {
        /// <summary>
        /// Holds the last modal dialog opened by this instance. CloseForm closes whatever this
        /// holds, so a nested dialog opened through the same instance replaces it.
        /// </summary>
        private WindowDialog _win;
        static WindowDialog _customerDisplayDialog;
        /// <summary>
        /// Static, so it counts open modal dialogs across all instances.
        /// </summary>
        private static int dialogCount = 0;
        public System.Windows.Forms.DialogResult ShowDialog(string title, ViewModel.ViewModel viewModel, bool canClose = false, bool keyboardIconVisibility = true, bool hasParent = true, ResizeMode resizeMode = ResizeMode.CanResizeWithGrip, WindowState windowState = WindowState.Normal)
        {
            // Without permission the caller gets an error message and Abort, and no window is
            // created.
            if (!viewModel.HasPermission)
            {
                Helper.PersianRadWindow.Error("شما به این قسمت دسترسی ندارید");
                return System.Windows.Forms.DialogResult.Abort;
            }
            Window parent = null;
            MainWindowViewModel mainWindowViewModel = null;
            // Peydakardan dialog e active baraye tanzim e parent window
            // age active Window peyda nashod window e MainViewModel gharar migirad chon public has OverLay

            if (viewModel.GetType() == typeof(KartKhanInFactorViewModel))
            {
                var CurrentWindow =
                    Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.Content != null && w.Content.GetType() == typeof(MainViewModel));
            }

            if (hasParent)
            {
                // The active window becomes the owner. If none is active, only
                // KartKhanInFactorViewModel falls back to the window whose Content is a
                // MainViewModel; any other view model throws.
                parent = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
                if (parent == null)
                {
                    if (viewModel.GetType() == typeof(KartKhanInFactorViewModel))
                    {
                        parent =
                    Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.Content != null && w.Content.GetType() == typeof(MainViewModel));

                    }
                    else {
                        throw new Exception("Can not find Parent Window");
                    }
                }

                if (parent.GetType() == typeof(View.Login.NewLoginWindow))
                {
                    mainWindowViewModel = null;
                }
                else
                {
                    // An owner other than the login window must carry a MainWindowViewModel
                    // DataContext. With hasParent false, no overlay is set.
                    mainWindowViewModel = (MainWindowViewModel)((Window)parent).DataContext;
                }

            }

            _win = new WindowDialog
            {
                Owner = parent,
                Header = title,
                DataContext = viewModel,
                CanClose = canClose,
                KeyboardIconVisibility = keyboardIconVisibility,
                ResizeMode = resizeMode,
                WindowState = windowState,
                Left = 0,
                Top = 0,
                MaxWidth = 1000,
                MaxHeight = 550
            };

            // The view model must implement IWindowsDialogViewModel or this cast throws. Raising
            // its RequestCloseDialog event reaches CloseForm.
            var windowsDialogViewModel = (IWindowsDialogViewModel)viewModel;
            windowsDialogViewModel.RequestCloseDialog += CloseForm;
            if (mainWindowViewModel != null)
            {
                mainWindowViewModel.HasOverlay = true;
            }
            viewModel.Loading();
            dialogCount += 1;
            // Blocks until the window closes. With nesting, A raises the count to 1 and B to 2.
            // Closing B leaves 1 and the overlay stays; closing A reaches 0 and clears it.
            _win.ShowDialog();
            dialogCount -= 1;
            if (dialogCount == 0 && mainWindowViewModel != null)
            {

                mainWindowViewModel.HasOverlay = false;
            }
            return windowsDialogViewModel.DialogResult;

        }


        public void Show(string title, object dataContext, double width = 0, double height = 0, double left = 0, double top = 0, EventHandler<WindowClosedEventArgs> formClosedEventHandler = null, bool keyboardIconVisibility = true)
        {
            var dialog = new WindowDialog();
            if (formClosedEventHandler != null)
                dialog.Closed += formClosedEventHandler;
            dialog.Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
            dialog.Header = title;
            dialog.KeyboardIconVisibility = keyboardIconVisibility;
            dialog.DataContext = dataContext;

            // A FactorViewModel goes to the customer display, and the size, position and CanClose
            // settings below are skipped.
            if (dataContext is FactorViewModel)
            {
                ShowCustomerDisplay(dialog);
                return;
            }

            if (width > 0)
                dialog.Width = width;
            if (height > 0)
                dialog.Height = height;
            // Only values above 0 are applied, so 0 keeps the default. Manual startup location
            // makes Left and Top take effect.
            if (left > 0)
            {
                dialog.WindowStartupLocation = WindowStartupLocation.Manual;
                dialog.Left = left;
            }
            if (top > 0)
            {
                dialog.WindowStartupLocation = WindowStartupLocation.Manual;
                dialog.Top = top;
            }
            dialog.CanClose = true;
            dialog.Show();
        }

        private void ShowCustomerDisplay(WindowDialog windowDialog)
        {
            // One customer display exists at a time; later calls only swap in the new DataContext.
            if (_customerDisplayDialog != null)
            {
                _customerDisplayDialog.DataContext = windowDialog.DataContext;
                return;
            }

            // Stored before the screen and settings checks. If either returns early, the window
            // stays stored but unshown until CloseCustomerDisplayForm clears it.
            _customerDisplayDialog = windowDialog;

            // set windows size and position base on second lcd screen
            var lcd = new CustomerDisplay.Lcd();
            if (!lcd.HasSecondLcd)
                return;

            using (SessionHandler s = new SessionHandler())
            {
                var userSettings = SessionSettingsExtensions.GetUserSettings<UIModel.CustomerLcdSettings>(s.Session);
                if (userSettings == null || userSettings.LcdEnable == false)
                    return;
            }

            _customerDisplayDialog.ContentTemplate = (DataTemplate)Application.Current.Resources["CustomerFactor"];
            var lcdSize = lcd.SecondLcdRectangle();
            _customerDisplayDialog.Width = lcdSize.Width;
            _customerDisplayDialog.MaxHeight = lcdSize.Height;
            _customerDisplayDialog.Height = lcdSize.Height;

            _customerDisplayDialog.Show();
            // Position is set before WindowState becomes Maximized, so the maximized window fills
            // the screen it was moved to.
            _customerDisplayDialog.Left = lcdSize.X;
            _customerDisplayDialog.Top = lcdSize.Y;
            _customerDisplayDialog.ResizeMode = ResizeMode.NoResize;
            _customerDisplayDialog.BorderThickness = new Thickness(0);
            _customerDisplayDialog.WindowState = WindowState.Maximized;

        }

        public static void CloseCustomerDisplayForm()
        {
            _customerDisplayDialog?.Close();
            // Clearing the field lets the next FactorViewModel show create a fresh display.
            _customerDisplayDialog = null;
        }

        private void CloseForm(object sender, EventArgs eventArgs)
        {
            _win?.Close();
        }
    }
}
