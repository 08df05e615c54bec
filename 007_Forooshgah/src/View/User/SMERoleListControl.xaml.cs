/*
 * Code-behind that only loads the control's XAML via InitializeComponent.
 */
using System.Windows.Controls;

namespace Forooshgah.View.User
{
    public partial class SMERoleListControl : UserControl
    {
        public SMERoleListControl()
        {
            InitializeComponent();
        }
    }
}
