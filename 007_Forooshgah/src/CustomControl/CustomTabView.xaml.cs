/*
 * Implements a tab view that shows the given title in its header and passes its button click on to
 * the handler given when it is built.
 */
namespace Forooshgah.CustomControl
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for CustomTabView.xaml
    /// </summary>
    public partial class CustomTabView
    {
        private readonly RoutedEventHandler _click;

        public CustomTabView(RoutedEventHandler click,string title)
        {
            InitializeComponent();
            _click = click;
            // HeaderText is the named header element from the XAML.
            HeaderText.Content = title;
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            _click(sender, e);
        }

    }
}
