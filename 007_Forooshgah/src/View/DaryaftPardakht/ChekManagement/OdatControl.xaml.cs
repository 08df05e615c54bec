using System.Windows.Controls;

namespace Forooshgah.View.DaryaftPardakht.ChekManagement
{
    /// <summary>
    /// Interaction logic for OdatControl.xaml
    /// </summary>
    public partial class OdatControl : UserControl
    {
        /// <summary>
        /// Only loads the XAML; the code-behind holds no logic.
        /// </summary>
        public OdatControl()
        {
            InitializeComponent();
        }
    }
}
