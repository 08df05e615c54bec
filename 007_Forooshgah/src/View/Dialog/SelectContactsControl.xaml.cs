/*
 * Code-behind that only loads this control's XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace Forooshgah.View.Dialog
{
    public partial class SelectContactsControl : UserControl
    {
        public SelectContactsControl()
        {
            InitializeComponent();
        }
    }
}
