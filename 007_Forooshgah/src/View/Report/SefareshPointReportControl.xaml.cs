/*
 * Code-behind for a report control with no state or handlers; its constructor only loads the XAML
 * markup via InitializeComponent.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Forooshgah.View.Report
{
    /// <summary>
    /// Interaction logic for SefareshPointReportControl.xaml
    /// </summary>
    public partial class SefareshPointReportControl : UserControl
    {
        public SefareshPointReportControl()
        {
            InitializeComponent();
        }


    }
}
