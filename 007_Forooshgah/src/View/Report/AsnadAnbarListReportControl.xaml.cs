/*
 * Code-behind for a report user control. Its only behavior is the constructor calling
 * InitializeComponent to build the XAML-defined layout.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Forooshgah.View.Report
{
    /// <summary>
    /// Interaction logic for AsnadAnbarListReportControl.xaml
    /// </summary>
    public partial class AsnadAnbarListReportControl : UserControl
    {
        public AsnadAnbarListReportControl()
        {
            InitializeComponent();
        }
    }
}
