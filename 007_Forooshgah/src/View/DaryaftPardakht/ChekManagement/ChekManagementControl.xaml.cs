/*
 * Code-behind for a WPF user control; the constructor just builds the XAML-declared layout, with
 * no other logic.
 */
using System.Windows.Controls;

namespace Forooshgah.View.DaryaftPardakht.ChekManagement
{
    /// <summary>
    /// Interaction logic for ChekManagementControl.xaml
    /// </summary>
    public partial class ChekManagementControl : UserControl
    {
        public ChekManagementControl()
        {
            InitializeComponent();
        }
    }
}
