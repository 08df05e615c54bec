/*
 * Code-behind for a WPF user control; all its content comes from its XAML, loaded once in the
 * constructor.
 */
using System.Windows.Controls;

namespace Forooshgah.View.DaryaftPardakht.Enteghal.Payment
{
    /// <summary>
    /// Interaction logic for ElamiehVarizControl.xaml
    /// </summary>
    public partial class ElamiehVarizControl : UserControl
    {
        public ElamiehVarizControl()
        {
            InitializeComponent();
        }
    }
}
