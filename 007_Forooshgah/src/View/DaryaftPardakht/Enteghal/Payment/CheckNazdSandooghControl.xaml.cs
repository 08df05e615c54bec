/*
 * WPF user control whose code-behind only calls InitializeComponent to build the layout declared
 * in XAML.
 */
using System.Windows.Controls;

namespace Forooshgah.View.DaryaftPardakht.Enteghal.Payment
{
    /// <summary>
    /// Interaction logic for ChekNazdSandooghControl.xaml
    /// </summary>
    public partial class ChekNazdSandooghControl : UserControl
    {
        public ChekNazdSandooghControl()
        {
            InitializeComponent();
        }
    }
}
