/*
 * Code-behind for a report control, limited to a constructor that loads the XAML interface through
 * InitializeComponent.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Forooshgah.View.Report
{
    /// <summary>
    /// Interaction logic for MojoodiKalaControl.xaml
    /// </summary>
    public partial class MojoodiKalaControl : UserControl
    {
        public MojoodiKalaControl()
        {
            InitializeComponent();
        }
    }
}
