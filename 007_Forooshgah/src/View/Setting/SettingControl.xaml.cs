/*
 * Code-behind that only loads the control's XAML via InitializeComponent.
 */
using System.Windows.Controls;

namespace Forooshgah.View.Setting
{
    public partial class SettingControl : UserControl
    {
        public SettingControl()
        {
            InitializeComponent();
        }
    }
}
