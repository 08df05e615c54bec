/*
 * Filters a text box as the user types so that it keeps only the digits 0 to 9.
 */
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace Forooshgah.View.BaseTable
{
    /// <summary>
    ///     Interaction logic for TarafHesabControl.xaml
    /// </summary>
    public partial class TarafHesabControl : UserControl
    {
        public TarafHesabControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Removes every run of non-digits, so "12-ab3" becomes "123". Assigning Text raises this
        /// event again, but that second pass leaves the text unchanged.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((TextBox) sender).Text = Regex.Replace(((TextBox) sender).Text, "[^0-9]+", "");
        }
    }
}
