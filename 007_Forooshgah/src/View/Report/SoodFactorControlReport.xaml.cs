/*
 * Code-behind for the SoodFactorControlReport user control; its constructor only calls
 * InitializeComponent to build the XAML layout.
 */
using Forooshgah.ViewModel.Report;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;

namespace Forooshgah.View.Report
{
    /// <summary>
    /// Interaction logic for SoodFactorReportControl.xaml
    /// </summary>
    public partial class SoodFactorControlReport : UserControl
    {
        public SoodFactorControlReport()
        {
            InitializeComponent();
        }
    }
}
