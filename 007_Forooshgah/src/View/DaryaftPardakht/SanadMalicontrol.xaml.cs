using System.Windows.Controls;

namespace Forooshgah.View.DaryaftPardakht
{
    /// <summary>
    /// Interaction logic for SanadMalicontrol.xaml
    /// </summary>
    public partial class SanadMalicontrol : UserControl
    {
        /// <summary>
        /// Only loads the XAML; the code-behind holds no logic.
        /// </summary>
        public SanadMalicontrol()
        {
            InitializeComponent();
        }
    }
}
