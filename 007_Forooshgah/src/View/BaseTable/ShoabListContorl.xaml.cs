using System.Windows.Controls;

namespace Forooshgah.View.BaseTable
{
    /// <summary>
    ///     Interaction logic for ShoabListContorl.xaml
    /// </summary>
    public partial class ShoabListContorl : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML and assigns named elements, which are null until
        /// then.
        /// </summary>
        public ShoabListContorl()
        {
            InitializeComponent();
        }
    }
}
