/*
 * Code-behind for a WPF UserControl; the constructor only loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace Forooshgah.View.Dialog
{
    public partial class AsnadTarafHesabDetailsControl : UserControl
    {
        public AsnadTarafHesabDetailsControl()
        {
            InitializeComponent();
        }
    }
}
