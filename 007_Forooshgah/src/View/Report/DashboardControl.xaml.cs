/*
 * Dashboard user control whose code-behind only builds the XAML-declared interface by calling
 * InitializeComponent in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Forooshgah.View.Report
{
    /// <summary>
    /// Interaction logic for DashboardControl.xaml
    /// </summary>
    public partial class DashboardControl : UserControl
    {
     
        public DashboardControl()
        {
            InitializeComponent();
        }

      
    }
}
