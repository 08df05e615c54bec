/*
 * Report user control code-behind that holds no logic of its own; the constructor just calls
 * InitializeComponent to load its XAML.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Forooshgah.View.Report
{
    /// <summary>
    /// Interaction logic for AsnadTarafHesabControl.xaml
    /// </summary>
    public partial class AsnadTarafHesabControl : UserControl
    {
        public AsnadTarafHesabControl()
        {
            InitializeComponent();
        }


    }
}
