/*
 * Report user control code-behind declaring TarazMaliTarafHesabReportControl; its constructor only
 * calls InitializeComponent to load the XAML layout.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Forooshgah.View.Report
{
    /// <summary>
    /// Interaction logic for TarazMaliTarafHesabReportControl.xaml
    /// </summary>
    public partial class TarazMaliTarafHesabReportControl : UserControl
    {
        public TarazMaliTarafHesabReportControl()
        {
            InitializeComponent();
        }


    }
}
