/*
 * Code-behind for a WPF view that sends keyboard focus to the TextBox inside
 * SearchTextBoxContainer in three cases: when the view becomes visible, when a letter or digit is
 * typed outside a TextBox, and when RiseFocus is called. Popup handlers focus the matching input
 * when a popup opens and close the popup on submit or close. A new DataContext receives this view
 * through its View property.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Controls;

namespace Forooshgah.View.KharidForoosh
{
    public partial class FactorControl : UserControl
    {
        /// <summary>
        /// Holds the most recently constructed instance; each constructor call overwrites it.
        /// </summary>
        public static FactorControl inc;

        public FactorControl()
        {
            InitializeComponent();
            SearchTextBoxContainer.Focus();
            inc = this;
        }

        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            JamKolPopup.IsOpen = true;
        }

        private void SearchTextBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter pushes the text to the binding source at once; the null-conditional skips
            // elements that have no Text binding.
            if (e.Key == Key.Enter)
                ((FrameworkElement)sender).GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
        }

        private void Root_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // ContextIdle priority waits until layout and rendering are done, so the newly visible
            // TextBox can accept focus.
            if ((bool)e.NewValue)
                Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() => { SearchTextBoxContainer.FindChildByType<TextBox>().Focus(); }));
        }

        private void Root_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Keys typed inside any TextBox are left alone, so only keys pressed elsewhere are
            // redirected to the search box.
            if (Keyboard.FocusedElement is TextBox)
                return;
            if (IsKeyAChar(e.Key) || IsKeyADigit(e.Key))
                SearchTextBoxContainer.FindChildByType<TextBox>().Focus();
        }

        /// <summary>
        /// Relies on contiguous Key enum ranges; digits include both the top row and the numeric
        /// keypad, so NumPad5 counts but OemMinus does not.
        /// </summary>
        public static bool IsKeyAChar(Key key) => key >= Key.A && key <= Key.Z;
        public static bool IsKeyADigit(Key key) => (key >= Key.D0 && key <= Key.D9) || (key >= Key.NumPad0 && key <= Key.NumPad9);

        private void TakhfifPopup_Opened(object sender, EventArgs e)
        {
            // IsChecked is nullable, so an unset state falls through to TakhfifDarsadiTextField.
            if (JamTakhfifMablaghiRadioButton.IsChecked == true)
                TakhfifMablaghiTextField.FindChildByType<TextBox>().Focus();
            else
                TakhfifDarsadiTextField.FindChildByType<TextBox>().Focus();
        }

        private void DirkardPopup_Opened(object sender, EventArgs e)
        {
        }

        private void JamTakhfifMablaghiRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            TakhfifMablaghiTextField.FindChildByType<TextBox>()?.Focus();
        }

        private void JamTakhfifDarsadiRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            TakhfifDarsadiTextField.FindChildByType<TextBox>()?.Focus();
        }

        private void SubmitTakhfif_Click(object sender, RoutedEventArgs e)
        {
            TakhfifPopup.IsOpen = false;
        }

        private void CloseTakhfifPopupButton_Click(object sender, RoutedEventArgs e)
        {
            TakhfifPopup.IsOpen = false;
        }

        private void CloseDirkardPopupButton_Click(object sender, RoutedEventArgs e)
        {
            DirkardPopup.IsOpen = false;
        }

        private void KerayehHamlPopup_Opened(object sender, EventArgs e)
        {
            KerayehHamlTextField.FindChildByType<TextBox>().Focus();
        }

        private void CloseKerayehHamlPopupButton_Click(object sender, RoutedEventArgs e)
        {
            KerayehHamlPopup.IsOpen = false;
        }

        private void SubmitKerayehHaml_Click(object sender, RoutedEventArgs e)
        {
            KerayehHamlPopup.IsOpen = false;
        }

        private void TarafHesabCombo_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Editing is switched on at the first hover and is not switched off again here.
            TarafHesabCombo.IsEditable = true;
        }

        private void Root_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null or non-ViewModel DataContext makes the cast or the assignment throw; the
            // exception is swallowed and no view is attached.
            try
            {
                ((Forooshgah.ViewModel.ViewModel)e.NewValue).View = this;
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public void RiseFocus()
        {
            // Public way to send focus back to the search box, deferred in the same way as the
            // visibility handler.
            Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
            {
                SearchTextBoxContainer.FindChildByType<TextBox>().Focus();
            }));
        }
    }
}
