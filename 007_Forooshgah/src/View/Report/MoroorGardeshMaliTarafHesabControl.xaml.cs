/*
 * Code-behind for the MoroorGardeshMaliTarafHesab report control; the constructor only calls
 * InitializeComponent, so everything shown in this view comes from the layout declared in its
 * XAML.
 */
using Forooshgah.ViewModel.Report;
using Newtonsoft.Json;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;

namespace Forooshgah.View.Report
{
    /// <summary>
    /// Interaction logic for MoroorGardeshMaliTarafHesabControl.xaml
    /// </summary>
    public partial class MoroorGardeshMaliTarafHesabControl : UserControl
    {
        public MoroorGardeshMaliTarafHesabControl()
        {
            InitializeComponent();            
        }

       

      
    }
}
