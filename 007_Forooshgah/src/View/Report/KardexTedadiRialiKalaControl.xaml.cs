/*
 * Report user control whose code-behind has no members beyond a constructor that calls
 * InitializeComponent to load the XAML layout and bindings.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace Forooshgah.View.Report
{
    /// <summary>
    /// Interaction logic for KardexTedadiRialiKalaControl.xaml
    /// </summary>
    public partial class KardexTedadiRialiKalaControl : UserControl
    {

        public KardexTedadiRialiKalaControl()
        {
            InitializeComponent();
        }
    }
}
