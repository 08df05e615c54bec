/*
 * Code-behind that forwards loading, Alt key presses, quick-access picks and tab selection to the
 * MainWindowViewModel in DataContext. The ViewModel cast throws if DataContext holds another type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Forooshgah.ViewModel;

namespace Forooshgah
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        MainWindowViewModel ViewModel => (MainWindowViewModel)DataContext;

        // With no tab left open, MainTabClose opens the user's default screen.
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribing first and then calling once runs the check at startup and again after
            // every change to the tab collection.
            ViewModel.ContentTabItems.CollectionChanged += (s, a) => ViewModel.MainTabClose();
            ViewModel.MainTabClose();
        }

        void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The comparison is exact, so only Alt alone qualifies; Alt+Shift is ignored.
            if (Keyboard.Modifiers == ModifierKeys.Alt)
                e.Handled = ViewModel.HandleThis(e);
        }

        void QuickAccess_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((ListBox)sender).SelectedItem is MainWindowViewModel.QuickMenuItem item)
                ViewModel.QuickMenuItemClicked(item);
        }

        void Tabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var index = ((TabControl)sender).SelectedIndex;
            // SelectionChanged bubbles up from selectors inside the tabs. Comparing OriginalSource
            // with sender keeps only the tab control's own changes, and an index of -1 means no
            // tab is selected.
            if (e.OriginalSource == sender && index >= 0)
                ViewModel.SelectingItem(index);
        }
    }
}
