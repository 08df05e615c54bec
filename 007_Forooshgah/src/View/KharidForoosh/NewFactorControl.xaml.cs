/*
 * Code-behind that manages keyboard focus for a factor entry view and opens and closes its popups.
 * Focus goes back to SearchTextBoxContainer when the view becomes visible, when RiseFocus is
 * called, or when a letter or digit is typed while no TextBox has focus. Pressing Enter in the
 * search box pushes its text to the bound source at once. The Takhfif and KerayehHaml popups move
 * focus into their text fields when they open. The last instance built is published through the
 * static inc field, and each new DataContext is given a View reference back to this control.
 */
using Forooshgah.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Forooshgah.CustomControl;
using Forooshgah.ViewModel.KharidForoosh;
using Telerik.Windows.Controls;
using Forooshgah.View.KharidForoosh;

namespace Forooshgah.View.KharidForoosh
{
    /// <summary>
    /// Interaction logic for NewFactorControl.xaml
    /// </summary>
    public partial class NewFactorControl : UserControl
    {
        /// <summary>
        /// Assigned at the end of the constructor, so it holds the most recently created instance
        /// and lets other code reach members such as RiseFocus.
        /// </summary>
        public static NewFactorControl inc;
        public NewFactorControl()
        {
            InitializeComponent();
            // The ?. skips the call when the element is null; focus is requested again, deferred,
            // each time the control becomes visible.
            SearchTextBoxContainer?.Focus();
            inc = this;
        }

        private void SearchTextBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter pushes the Text binding to its source immediately, which matters when the
            // binding uses TextBox's default LostFocus trigger: typing a code and pressing Enter
            // reaches the view model without leaving the box.
            if (e.Key == Key.Return)
            {
                ((TextBox)sender).GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            }
        }

        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            this.JamKolPopup.IsOpen = true;
        }

        private void Root_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // The cast throws InvalidCastException for a DataContext that isn't a
                // ViewModel.ViewModel; the catch swallows it and View stays unset.
                if (e.NewValue != null)
                {
                    ((ViewModel.ViewModel) e.NewValue).View = this;
                }
            }
            catch (Exception)
            {
                //NOt INtreseted in
            }
        }

        private void Root_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the change to visible acts; hiding the control does nothing here.
            if ((bool)(e.NewValue))
            {
                // Queued at ContextIdle so the focus call runs after pending layout and render
                // work, when the newly shown search box can take focus.
                this.Dispatcher.BeginInvoke(
                    DispatcherPriority.ContextIdle,
                    new Action(
                        () =>
                        {
                            SearchTextBoxContainer?.Focus();                            
                        }));
            }
        }
        
        private void Root_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // When a TextBox already has focus the key is left alone, so typing in other fields
            // isn't pulled into the search box.
            if (!(Keyboard.FocusedElement is TextBox))
            {
                if (IsKeyAChar(e.Key) || IsKeyADigit(e.Key))
                {
                    SearchTextBoxContainer?.Focus();
                }
            }
        }

        public static bool IsKeyAChar(Key key)
        {
            // Works because Key.A through Key.Z are consecutive enum values, so one range check
            // covers all 26 letters.
            return key >= Key.A && key <= Key.Z;
        }

        public static bool IsKeyADigit(Key key)
        {
            // Covers both the top-row digits and the numeric keypad; keys such as OemMinus or
            // Decimal return false.
            return (key >= Key.D0 && key <= Key.D9) || (key >= Key.NumPad0 && key <= Key.NumPad9);
        }

        /// <summary>
        /// Public way to put focus back on the search box, deferred at ContextIdle as in the
        /// visibility handler so it runs after pending UI work.
        /// </summary>
        public void RiseFocus()
        {
            this.Dispatcher.BeginInvoke(
                    DispatcherPriority.ContextIdle,
                    new Action(
                        () =>
                        {
                            SearchTextBoxContainer?.Focus();
                        }));
        }

        private void CloseTakhfifPopupButton_Click(object sender, RoutedEventArgs e)
        {
            this.TakhfifPopup.IsOpen = false;
        }

        /// <summary>
        /// Choosing a Takhfif mode moves focus straight to that mode's input field.
        /// </summary>
        private void JamTakhfifMablaghiRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            this.TakhfifMablaghiTextField?.Focus();            
        }

        private void JamTakhfifDarsadiRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            this.TakhfifDarsadiTextField?.Focus();
        }

        private void SubmitTakhfif_Click(object sender, RoutedEventArgs e)
        {
            // Only closes the popup; no value is read or saved in this handler.
            this.TakhfifPopup.IsOpen = false;
        }

        private void TakhfifPopup_Opened(object sender, EventArgs e)
        {
            // IsChecked is nullable; a null state counts as unchecked, so the Darsadi field gets
            // focus.
            if (this.JamTakhfifMablaghiRadioButton.IsChecked ?? false)
            {
                this.TakhfifMablaghiTextField?.Focus();
            }
            else
            {
                this.TakhfifDarsadiTextField?.Focus();
            }
        }

        private void KerayehHamlPopup_Opened(object sender, EventArgs e)
        {
            this.KerayehHamlTextField?.Focus();
        }

        private void CloseKerayehHamlPopupButton_Click(object sender, RoutedEventArgs e)
        {
            this.KerayehHamlPopup.IsOpen = false;
        }

        private void SubmitKerayehHaml_Click(object sender, RoutedEventArgs e)
        {
            // Like the close button, this only closes the popup and reads no value.
            this.KerayehHamlPopup.IsOpen = false;
        }
    }
}
