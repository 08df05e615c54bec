using System.Windows.Controls;

namespace Forooshgah.View.BaseTable
{
    /// <summary>
    ///     Interaction logic for KalaVijegiControl.xaml
    /// </summary>
    public partial class KalaVijegiControl : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML and assigns named elements, which are null until
        /// then.
        /// </summary>
        public KalaVijegiControl()
        {
            InitializeComponent();
        }
    }
}
