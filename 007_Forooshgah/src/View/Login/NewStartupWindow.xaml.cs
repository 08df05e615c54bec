/*
 * Startup window whose Save click asks its StartupWindowViewModel data context to save, and sets a
 * true dialog result only when saving succeeds.
 */
using System.Windows;
using Forooshgah.ViewModel;

namespace Forooshgah.View.Login
{
    public partial class NewStartupWindow : Window
    {
        public NewStartupWindow()
        {
            InitializeComponent();
        }

        void Save_Click(object sender, RoutedEventArgs e)
        {
            if (((StartupWindowViewModel)((FrameworkElement)sender).DataContext).Save())
                DialogResult = true;
        }
    }
}
