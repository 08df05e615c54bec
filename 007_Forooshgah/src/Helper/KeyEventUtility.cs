using System.Windows.Controls;
using System.Windows.Input;

namespace Forooshgah.Helper
{
    static class KeyEventUtility
    {
        /// <summary>
        /// With the Arabic keyboard layout, types the Persian ی and ک in the focused text box
        /// instead of the Arabic ي and ك that the D and ; keys give.
        /// </summary>
        public static void FixArabicCharacters(KeyEventArgs e)
        {
            if (e.Handled || InputLanguageManager.Current.CurrentInputLanguage?.TwoLetterISOLanguageName != "ar")
                return;
            if (Keyboard.Modifiers != ModifierKeys.None || !(Keyboard.FocusedElement is TextBox textBox) || textBox.IsReadOnly)
                return;
            string text;
            switch (e.Key)
            {
                case Key.D:
                    text = "ی";
                    break;
                case Key.OemSemicolon:
                    text = "ک";
                    break;
                default:
                    return;
            }
            textBox.SelectedText = text;
            textBox.CaretIndex = textBox.SelectionStart + text.Length;
            e.Handled = true;
        }
    }
}
