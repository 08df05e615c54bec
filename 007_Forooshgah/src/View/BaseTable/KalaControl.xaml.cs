using System.Windows.Controls;

namespace Forooshgah.View.BaseTable
{
    /// <summary>
    ///     Interaction logic for KalaControl.xaml
    /// </summary>
    public partial class KalaControl : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML and assigns named elements, which are null until
        /// then.
        /// </summary>
        public KalaControl()
        {
            InitializeComponent();
        }
    }
}
