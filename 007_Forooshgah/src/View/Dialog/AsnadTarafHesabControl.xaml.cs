/*
 * Code-behind for a WPF UserControl that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Forooshgah.View.Dialog
{
    public partial class AsnadTarafHesabControl : UserControl
    {
        public AsnadTarafHesabControl()
        {
            InitializeComponent();
        }
    }
}
