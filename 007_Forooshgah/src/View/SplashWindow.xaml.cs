/*
 * Splash window that runs its view model's Load once the window has first rendered and then closes
 * itself. Any close, by that path or another, calls the view model's Close.
 */
using System.Windows;
using Forooshgah.ViewModel;

namespace Forooshgah.View
{
    public partial class SplashWindow : Window
    {
        public SplashWindow()
        {
            InitializeComponent();
            ContentRendered += (s, e) =>
            {
                ViewModel.Load();
                Close();
            };
            Closed += (s, e) => ViewModel.Close();
        }

        SplashWindowViewModel ViewModel => (SplashWindowViewModel)DataContext;
    }
}
