/*
 * Implements a tab item whose button click is passed on to the handler given when it is built.
 */
namespace Forooshgah.CustomControl
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for CustomTabItem.xaml
    /// </summary>
    public partial class CustomTabItem
    {
        private readonly RoutedEventHandler _click;

        public CustomTabItem(RoutedEventHandler click)
        {
            InitializeComponent();
            // A null handler is stored as is and would throw on the first click.
            _click = click;
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            _click(sender, e);
        }

    }
}
