/*
 * Code-behind for a report control whose single member is a constructor that builds the
 * XAML-defined interface with InitializeComponent.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Forooshgah.View.Report
{
    /// <summary>
    /// Interaction logic for TasviehBeTafkikKalaReportControl.xaml
    /// </summary>
    public partial class TasviehBeTafkikKalaReportControl : UserControl
    {
        public TasviehBeTafkikKalaReportControl()
        {
            InitializeComponent();
        }
    }
}
