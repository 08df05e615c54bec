/*
 * Code-behind for the MoroorGardeshMaliSandooghdar report control; the constructor only calls
 * InitializeComponent, so the content and layout are defined entirely in the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Forooshgah.ViewModel.Report;
using Newtonsoft.Json;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using System.IO.Compression;

namespace Forooshgah.View.Report
{
    /// <summary>
    /// Interaction logic for MoroorGardeshMaliSandooghdarControl.xaml
    /// </summary>
    public partial class MoroorGardeshMaliSandooghdarControl : UserControl
    {
        public MoroorGardeshMaliSandooghdarControl()
        {
            InitializeComponent();
        }
    }
}
