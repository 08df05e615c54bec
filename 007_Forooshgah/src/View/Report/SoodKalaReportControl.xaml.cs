/*
 * Report user control whose only code is a constructor calling InitializeComponent to create its
 * XAML-declared interface.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Forooshgah.View.Report
{
    /// <summary>
    /// Interaction logic for SoodKalaReportControl.xaml
    /// </summary>
    public partial class SoodKalaReportControl : UserControl
    {
        public SoodKalaReportControl()
        {
            InitializeComponent();
        }


    }
}
