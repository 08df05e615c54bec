/*
 * Report user control code-behind with no logic beyond the constructor, which calls
 * InitializeComponent to instantiate its XAML content.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Forooshgah.View.Report
{
    /// <summary>
    /// Interaction logic for TasviehFactorTarafHesabControl.xaml
    /// </summary>
    public partial class TasviehFactorTarafHesabControl : UserControl
    {
        public TasviehFactorTarafHesabControl()
        {
            InitializeComponent();
        }


    }
}
