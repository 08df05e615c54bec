using System.Windows.Controls;

namespace Forooshgah.View.BaseTable
{
    /// <summary>
    ///     Interaction logic for GoroohKalaControl.xaml
    /// </summary>
    public partial class GoroohKalaControl : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML and assigns named elements, which are null until
        /// then.
        /// </summary>
        public GoroohKalaControl()
        {
            InitializeComponent();
        }
    }
}
