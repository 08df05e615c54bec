/*
 * Code-behind for a WPF UserControl that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Forooshgah.View.KharidForoosh
{
    public partial class SanadAnbarControl : UserControl
    {
        public SanadAnbarControl()
        {
            InitializeComponent();
        }
    }
}
