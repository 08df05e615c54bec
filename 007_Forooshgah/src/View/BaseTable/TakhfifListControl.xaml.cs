using System.Windows.Controls;

namespace Forooshgah.View.BaseTable
{
    /// <summary>
    ///     Interaction logic for TakhfifListControl.xaml
    /// </summary>
    public partial class TakhfifListControl : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML and assigns named elements, which are null until
        /// then.
        /// </summary>
        public TakhfifListControl()
        {
            InitializeComponent();
        }
    }
}
