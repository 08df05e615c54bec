/*
 * Code-behind that only loads the control's XAML via InitializeComponent.
 */
using System.Windows.Controls;

namespace Forooshgah.View.Dialog
{
    public partial class VideoPlayerControl : UserControl
    {
        public VideoPlayerControl()
        {
            InitializeComponent();
        }
    }
}
