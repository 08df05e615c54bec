/*
 * Code-behind for the Poorsant report control, whose constructor only builds the layout declared
 * in its XAML.
 */
using Forooshgah.ViewModel.Report;
using MKII.Net;
using System.Windows;
using System.Windows.Controls;

namespace Forooshgah.View.Report
{
    /// <summary>
    /// Interaction logic for PoorsantReportControl.xaml
    /// </summary>
    public partial class PoorsantReportControl : UserControl
    {
        public PoorsantReportControl()
        {
            InitializeComponent();
        }
    }
}
