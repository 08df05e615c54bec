/*
 * Report grid user control; the constructor calls InitializeComponent to load its XAML, and the
 * code-behind adds nothing else.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Forooshgah.View.Report
{
    /// <summary>
    /// Interaction logic for ForooshReportGridControl.xaml
    /// </summary>
    public partial class ForooshReportGridControl : UserControl
    {

        public ForooshReportGridControl()
        {
            this.InitializeComponent();
        }
    }
}
