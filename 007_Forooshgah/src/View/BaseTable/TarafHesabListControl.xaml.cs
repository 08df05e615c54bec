/*
 * Code-behind for a WPF user control that only builds its XAML-declared content and adds no
 * behaviour of its own.
 */
using System.Windows.Controls;

namespace Forooshgah.View.BaseTable
{
    /// <summary>
    ///     Interaction logic for TarafHesabListControl.xaml
    /// </summary>
    public partial class TarafHesabListControl : UserControl
    {
        public TarafHesabListControl()
        {
            InitializeComponent();
        }
    }
}
