using System.Windows.Controls;

namespace Forooshgah.View.BaseTable
{
    /// <summary>
    ///     Interaction logic for JashnvarehControl.xaml
    /// </summary>
    public partial class JashnvarehControl : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML and assigns named elements, which are null until
        /// then.
        /// </summary>
        public JashnvarehControl()
        {
            InitializeComponent();
        }
    }
}
