/*
 * Code-behind that only loads this control's XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace Forooshgah.View.Setting
{
    public partial class BackupRestoreControl : UserControl
    {
        public BackupRestoreControl()
        {
            InitializeComponent();
        }
    }
}
