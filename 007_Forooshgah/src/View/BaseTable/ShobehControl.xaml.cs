using System.Windows.Controls;

namespace Forooshgah.View.BaseTable
{
    /// <summary>
    ///     Interaction logic for ShobehControl.xaml
    /// </summary>
    public partial class ShobehControl : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML and assigns named elements, which are null until
        /// then.
        /// </summary>
        public ShobehControl()
        {
            InitializeComponent();
        }
    }
}
