/*
 * Code-behind for the ForooshNarafteHa report control; its constructor only calls
 * InitializeComponent, so all of its content and layout are declared in the XAML.
 */
using Forooshgah.ViewModel.Report;
using Newtonsoft.Json;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;

namespace Forooshgah.View.Report
{
    /// <summary>
    /// Interaction logic for ForooshNarafteHaReportControl.xaml
    /// </summary>
    public partial class ForooshNarafteHaReportControl : UserControl
    {
        public ForooshNarafteHaReportControl()
        {
            InitializeComponent();
        }
    }
}
