using System.Windows.Controls;

namespace Forooshgah.View.DaryaftPardakht.Enteghal.Payment
{
    /// <summary>
    /// Interaction logic for ChekControl.xaml
    /// </summary>
    public partial class ChekControl : UserControl
    {
        /// <summary>
        /// Only loads the cheque XAML; the code-behind holds no logic.
        /// </summary>
        public ChekControl()
        {
            InitializeComponent();
        }
    }
}
