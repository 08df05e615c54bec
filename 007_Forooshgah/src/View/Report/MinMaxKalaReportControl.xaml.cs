/*
 * Code-behind for the MinMaxKala report control, whose constructor only builds the layout declared
 * in its XAML.
 */
using Forooshgah.ViewModel.Report;
using System.Windows;
using System.Windows.Controls;

namespace Forooshgah.View.Report
{
    /// <summary>
    /// Interaction logic for MinMaxKalaReportControl.xaml
    /// </summary>
    public partial class MinMaxKalaReportControl : UserControl
    {
        public MinMaxKalaReportControl()
        {
            InitializeComponent();
        }
    }
}
