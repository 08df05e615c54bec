/*
 * Code-behind that only loads this control's XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace Forooshgah.View.Report
{
    public partial class ForooshgahReportControl : UserControl
    {
        public ForooshgahReportControl()
        {
            InitializeComponent();
        }
    }
}
