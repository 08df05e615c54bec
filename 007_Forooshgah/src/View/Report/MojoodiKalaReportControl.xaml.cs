/*
 * Code-behind for the MojoodiKala report control, whose constructor only builds the layout
 * declared in its XAML.
 */
using Forooshgah.ViewModel.Report;
using System.Windows;
using System.Windows.Controls;

namespace Forooshgah.View.Report
{
    /// <summary>
    /// Interaction logic for MojoodiKalaReportControl.xaml
    /// </summary>
    public partial class MojoodiKalaReportControl : UserControl
    {
        public MojoodiKalaReportControl()
        {
            InitializeComponent();
        }
    }
}
