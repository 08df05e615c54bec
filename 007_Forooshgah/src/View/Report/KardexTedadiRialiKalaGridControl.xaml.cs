/*
 * Grid user control for a report; its constructor calls InitializeComponent to build the XAML
 * content and adds no further logic.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Forooshgah.View.Report
{
    /// <summary>
    /// Interaction logic for KardexTedadiRialiKalaGridControl.xaml
    /// </summary>
    public partial class KardexTedadiRialiKalaGridControl : UserControl
    {

        public KardexTedadiRialiKalaGridControl()
        {
            this.InitializeComponent();
        }
    }
}
