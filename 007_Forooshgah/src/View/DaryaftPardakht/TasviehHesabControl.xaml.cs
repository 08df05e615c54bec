using System.Windows.Controls;

namespace Forooshgah.View.DaryaftPardakht
{
    /// <summary>
    /// Interaction logic for TasviehHesabControl.xaml
    /// </summary>
    public partial class TasviehHesabControl : UserControl
    {
        /// <summary>
        /// Only loads the XAML; the code-behind holds no logic.
        /// </summary>
        public TasviehHesabControl()
        {
            InitializeComponent();
        }
    }
}
