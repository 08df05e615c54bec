/*
 * Code-behind for the SooperMarket user control, whose constructor only calls InitializeComponent
 * to build its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using Forooshgah.ViewModel;
using Forooshgah.CustomControl;

namespace Forooshgah.View.Login.SenfControl
{
    /// <summary>
    /// Interaction logic for SooperMarket.xaml
    /// </summary>
    public partial class SooperMarket : UserControl
    {
        public SooperMarket()
        {
            InitializeComponent();
        }

       
    }
}
