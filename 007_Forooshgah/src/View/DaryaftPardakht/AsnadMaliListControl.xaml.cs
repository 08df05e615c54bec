/*
 * Code-behind for a WPF user control whose constructor only loads the layout declared in its XAML;
 * no event handlers or state are defined here.
 */
using System.Windows;
using System.Windows.Controls;
using Forooshgah.Helper;
using Forooshgah.ViewModel.DaryaftPardakht;
using Filter = Telerik.Windows.Controls.Data.Filtering.Filter;

namespace Forooshgah.View.DaryaftPardakht
{
    /// <summary>
    /// Interaction logic for AsnadMaliListControl.xaml
    /// </summary>
    public partial class AsnadMaliListControl : UserControl
    {
        public AsnadMaliListControl()
        {
            InitializeComponent();
        }

    }
}
