/*
 * Report user control code-behind whose constructor only calls InitializeComponent, so everything
 * it shows comes from its XAML markup.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Forooshgah.View.Report
{
    /// <summary>
    /// Interaction logic for KardexTedadiKalaControl.xaml
    /// </summary>
    public partial class KardexTedadiKalaControl : UserControl
    {


        public KardexTedadiKalaControl()
        {
            InitializeComponent();

        }
    }

}
