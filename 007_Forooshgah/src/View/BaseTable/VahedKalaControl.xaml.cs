using System.Windows.Controls;

namespace Forooshgah.View.BaseTable
{
    /// <summary>
    ///     Interaction logic for VahedKalaControl.xaml
    /// </summary>
    public partial class VahedKalaControl : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML and assigns named elements, which are null until
        /// then.
        /// </summary>
        public VahedKalaControl()
        {
            InitializeComponent();
        }
    }
}
