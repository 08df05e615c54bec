/*
 * List report user control whose code-behind adds no logic; the constructor runs
 * InitializeComponent so the XAML-defined content is built.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Forooshgah.View.Report
{
    /// <summary>
    /// Interaction logic for MoshtarianEtebariListReportControl.xaml
    /// </summary>
    public partial class MoshtarianEtebariListReportControl : UserControl
    {
        public MoshtarianEtebariListReportControl()
        {
            InitializeComponent();
        }
    }
}
