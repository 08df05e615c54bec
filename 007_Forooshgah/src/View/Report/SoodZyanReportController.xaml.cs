/*
 * User control code-behind for a report view; the constructor calls InitializeComponent, and the
 * class defines no other behavior.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Forooshgah.View.Report
{
    /// <summary>
    /// Interaction logic for SoodZyanReportController.xaml
    /// </summary>
    public partial class SoodZyanReportController : UserControl
    {
        public SoodZyanReportController()
        {
            InitializeComponent();
        }


    }
}
