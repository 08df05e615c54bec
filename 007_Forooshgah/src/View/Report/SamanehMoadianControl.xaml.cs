/*
 * Report user control code-behind; the constructor just calls InitializeComponent, and all layout
 * comes from the XAML.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Forooshgah.View.Report
{
    /// <summary>
    /// Interaction logic for SamanehMoadianControl.xaml
    /// </summary>
    public partial class SamanehMoadianControl : UserControl
    {
        public SamanehMoadianControl()
        {
            InitializeComponent();
        }
    }
}
