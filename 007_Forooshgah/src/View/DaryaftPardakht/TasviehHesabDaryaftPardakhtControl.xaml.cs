/*
 * Code-behind for a WPF user control whose only work is building the XAML-declared layout at
 * construction.
 */
using System.Windows.Controls;

namespace Forooshgah.View.DaryaftPardakht
{
    /// <summary>
    /// Interaction logic for TasviehHesabDaryaftPardakhtControl.xaml
    /// </summary>
    public partial class TasviehHesabDaryaftPardakhtControl : UserControl
    {
        public TasviehHesabDaryaftPardakhtControl()
        {
            InitializeComponent();
        }
    }
}
