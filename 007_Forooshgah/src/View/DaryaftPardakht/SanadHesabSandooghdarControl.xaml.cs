/*
 * Code-behind for a WPF user control that only builds its XAML-declared content when constructed
 * and holds no state.
 */
using System.Windows.Controls;

namespace Forooshgah.View.DaryaftPardakht
{
    /// <summary>
    /// Interaction logic for SanadHesabSandooghdarControl.xaml
    /// </summary>
    public partial class SanadHesabSandooghdarControl : UserControl
    {
        public SanadHesabSandooghdarControl()
        {
            InitializeComponent();
        }
    }
}
