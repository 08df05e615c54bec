using System.Windows;
using Forooshgah.ViewModel;

namespace Forooshgah.View
{
    public partial class SplashWindow : Window
    {
        public SplashWindow()
        {
            InitializeComponent();
            var viewModel = (SplashWindowViewModel)DataContext;
            ContentRendered += (s, e) =>
            {
                viewModel.Load();
                Close();
            };
            Closed += (s, e) => viewModel.Close();
        }
    }
}
