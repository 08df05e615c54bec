/*
 * Code-behind for a WPF view that keeps keyboard focus on the TextBox inside
 * SearchTextBoxContainer, both when the view becomes visible and when a letter or digit is pressed
 * while no TextBox has focus. Pressing Enter in the search box commits its text to the binding.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Controls;

namespace Forooshgah.View.KharidForoosh
{
    public partial class TadileMojoodiControl : UserControl
    {
        public TadileMojoodiControl()
        {
            InitializeComponent();
        }

        private void Root_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Keys typed inside a TextBox keep their normal target, so only keys pressed elsewhere
            // redirect focus.
            if (Keyboard.FocusedElement is TextBox)
                return;
            if (IsKeyAChar(e.Key) || IsKeyADigit(e.Key))
                SearchTextBoxContainer.FindChildByType<TextBox>().Focus();
        }

        private void Root_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Deferred to ContextIdle so the TextBox is laid out before it takes focus.
            if ((bool)e.NewValue)
                Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() => { SearchTextBoxContainer.FindChildByType<TextBox>().Focus(); }));
        }

        public static bool IsKeyAChar(Key key) => key >= Key.A && key <= Key.Z;
        public static bool IsKeyADigit(Key key) => (key >= Key.D0 && key <= Key.D9) || (key >= Key.NumPad0 && key <= Key.NumPad9);

        private void SearchTextBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter forces the Text binding to update its source immediately.
            if (e.Key == Key.Enter)
                ((FrameworkElement)sender).GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
        }
    }
}
