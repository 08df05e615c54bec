using System.Windows.Controls;
using System.Windows.Input;

namespace Forooshgah.CustomControl
{
    /// <summary>
    /// Labelled text field; its text is selected whenever it takes the focus, unless
    /// SelectAllOnFocus is turned off.
    /// </summary>
    public class TextField : FieldBase
    {
        public bool SelectAllOnFocus { get; set; } = true;

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (SelectAllOnFocus && e.NewFocus is TextBox textBox)
                textBox.SelectAll();
        }
    }
}
