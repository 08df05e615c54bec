/*
 * Code-behind that only loads the control's XAML via InitializeComponent.
 */
using System.Windows.Controls;

namespace Forooshgah.View.BaseTable
{
    public partial class EshantionControl : UserControl
    {
        public EshantionControl()
        {
            InitializeComponent();
        }
    }
}
