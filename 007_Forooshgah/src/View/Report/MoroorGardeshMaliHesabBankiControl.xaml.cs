/*
 * Report user control whose code-behind holds only a constructor; InitializeComponent there
 * creates the elements declared in its XAML.
 */
using Microsoft.Win32;

using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Forooshgah.View.Report
{
    /// <summary>
    /// Interaction logic for MoroorGardeshMaliHesabBankiControl.xaml
    /// </summary>
    public partial class MoroorGardeshMaliHesabBankiControl : UserControl
    {
        public MoroorGardeshMaliHesabBankiControl()
        {
            InitializeComponent();
        }


    }
}
