/*
 * Code-behind for the CustomerFactorControl user control: it builds the XAML layout, then binds
 * the whole control to the object returned by FactorViewModel.getInstance.
 */
using Forooshgah.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Forooshgah.CustomControl;
using Forooshgah.ViewModel.KharidForoosh;
using Telerik.Windows.Controls;

namespace Forooshgah.View.KharidForoosh
{
    /// <summary>
    /// Interaction logic for CustomerFactorControl.xaml
    /// </summary>
    public partial class CustomerFactorControl : UserControl
    {
        public CustomerFactorControl()
        {
            InitializeComponent();
            // Setting DataContext on the root makes that object the binding source for every
            // element in the XAML that doesn't set its own.
            this.DataContext = FactorViewModel.getInstance();
        }        
    }
}
