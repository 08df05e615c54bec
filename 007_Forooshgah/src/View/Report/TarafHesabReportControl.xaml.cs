/*
 * Code-behind for the TarafHesab report control; its constructor only calls InitializeComponent to
 * build the XAML layout.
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
    /// Interaction logic for TarafHesabReportControl.xaml
    /// </summary>
    public partial class TarafHesabReportControl : UserControl
    {
        public TarafHesabReportControl()
        {
            InitializeComponent();
        }
    }
}
