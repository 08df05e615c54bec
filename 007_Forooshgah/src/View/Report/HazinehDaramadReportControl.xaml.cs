/*
 * Code-behind for a report control that carries no event handlers or state; the constructor only
 * runs InitializeComponent on its XAML.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Forooshgah.View.Report
{
    /// <summary>
    /// Interaction logic for HazinehDaramadReportControl.xaml
    /// </summary>
    public partial class HazinehDaramadReportControl : UserControl
    {
        public HazinehDaramadReportControl()
        {
            InitializeComponent();
        }


    }
}
