using System.Windows.Controls;

namespace Forooshgah.View.BaseTable
{
    /// <summary>
    ///     Interaction logic for HesabBankiControl.xaml
    /// </summary>
    public partial class HesabBankiControl : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML and assigns named elements, which are null until
        /// then.
        /// </summary>
        public HesabBankiControl()
        {
            InitializeComponent();
        }
    }
}
