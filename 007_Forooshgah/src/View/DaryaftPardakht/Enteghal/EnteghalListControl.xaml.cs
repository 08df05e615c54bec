/*
 * Code-behind for a WPF list control; construction only loads the XAML-declared visual tree, and
 * the class adds no handlers, fields or logic.
 */
using System.Windows;
using System.Windows.Controls;
using Forooshgah.Helper;
using Filter = Telerik.Windows.Controls.Data.Filtering.Filter;

namespace Forooshgah.View.DaryaftPardakht.Enteghal
{
    /// <summary>
    /// Interaction logic for EnteghalListControl.xaml
    /// </summary>
    public partial class EnteghalListControl : UserControl
    {
        public EnteghalListControl()
        {
            InitializeComponent();
        }
    }
}
