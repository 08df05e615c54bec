using System.Windows.Controls;

namespace Forooshgah.View.DaryaftPardakht.Enteghal
{
    /// <summary>
    /// Interaction logic for EnteghalControl.xaml
    /// </summary>
    public partial class EnteghalControl : UserControl
    {
        /// <summary>
        /// Only loads the XAML; the code-behind holds no logic.
        /// </summary>
        public EnteghalControl()
        {
            InitializeComponent();
        }
    }
}
