/*
 * Code-behind for a WPF list control: the constructor builds the XAML-declared layout, and the
 * class keeps no fields or state of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Forooshgah.ViewModel.DaryaftPardakht;

namespace Forooshgah.View.DaryaftPardakht
{
    /// <summary>
    /// Interaction logic for TasviehHesabListControl.xaml
    /// </summary>
    public partial class TasviehHesabListControl : UserControl
    {
        public TasviehHesabListControl()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
