/*
 * WPF user control code-behind that only builds the content declared in its XAML and adds no
 * behaviour.
 */
using System.Windows.Controls;

namespace Forooshgah.View.BaseTable
{
    /// <summary>
    ///     Interaction logic for HesabBankiListControl.xaml
    /// </summary>
    public partial class HesabBankiListControl : UserControl
    {
        public HesabBankiListControl()
        {
            InitializeComponent();
        }
    }
}
