/*
 * WPF list control code-behind; the constructor loads the XAML layout, and the class defines
 * nothing else.
 */
using System.Windows.Controls;

namespace Forooshgah.View.DaryaftPardakht
{
    /// <summary>
    /// Interaction logic for SanadHesabSandooghdarListControl.xaml
    /// </summary>
    public partial class SanadHesabSandooghdarListControl : UserControl
    {
        public SanadHesabSandooghdarListControl()
        {
            InitializeComponent();
        }
        
    }
}
