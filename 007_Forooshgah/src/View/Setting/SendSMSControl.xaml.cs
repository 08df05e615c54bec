/*
 * Code-behind that only loads the control's XAML via InitializeComponent.
 */
using System.Windows.Controls;

namespace Forooshgah.View.Setting
{
    public partial class SendSMSControl : UserControl
    {
        public SendSMSControl()
        {
            InitializeComponent();
        }
    }
}
