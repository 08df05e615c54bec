// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): simple controls on their nearest WPF controls, themes and the visual-tree search.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public class RadButton : Button { }

    public class RadListBox : ListBox { }

    public class RadWatermarkTextBox : TextBox
    {
        /// <summary>
        /// WatermarkContent is only stored here. The stub keeps TextBox's own template, so no
        /// watermark is ever drawn, whereas Telerik shows it while the box is empty.
        /// </summary>
        public static readonly DependencyProperty WatermarkContentProperty =
            DependencyProperty.Register("WatermarkContent", typeof(object), typeof(RadWatermarkTextBox));

        public object WatermarkContent
        {
            get { return GetValue(WatermarkContentProperty); }
            set { SetValue(WatermarkContentProperty, value); }
        }
    }

    public enum TextSearchMode { StartsWith, StartsWithCaseSensitive, Contains, ContainsCaseSensitive }

    public class RadComboBox : ComboBox
    {
        public static readonly DependencyProperty TextSearchModeProperty =
            DependencyProperty.Register("TextSearchMode", typeof(TextSearchMode), typeof(RadComboBox));
        public static readonly DependencyProperty IsFilteringEnabledProperty =
            DependencyProperty.Register("IsFilteringEnabled", typeof(bool), typeof(RadComboBox));
        public static readonly DependencyProperty ClearSelectionButtonContentProperty =
            DependencyProperty.Register("ClearSelectionButtonContent", typeof(object), typeof(RadComboBox));
        public static readonly DependencyProperty ClearSelectionButtonVisibilityProperty =
            DependencyProperty.Register("ClearSelectionButtonVisibility", typeof(Visibility), typeof(RadComboBox),
                new PropertyMetadata(Visibility.Collapsed));
        public static readonly DependencyProperty EmptyTextProperty =
            DependencyProperty.Register("EmptyText", typeof(string), typeof(RadComboBox));

        public TextSearchMode TextSearchMode
        {
            get { return (TextSearchMode)GetValue(TextSearchModeProperty); }
            set { SetValue(TextSearchModeProperty, value); }
        }

        public bool IsFilteringEnabled
        {
            get { return (bool)GetValue(IsFilteringEnabledProperty); }
            set { SetValue(IsFilteringEnabledProperty, value); }
        }

        public object ClearSelectionButtonContent
        {
            get { return GetValue(ClearSelectionButtonContentProperty); }
            set { SetValue(ClearSelectionButtonContentProperty, value); }
        }

        public Visibility ClearSelectionButtonVisibility
        {
            get { return (Visibility)GetValue(ClearSelectionButtonVisibilityProperty); }
            set { SetValue(ClearSelectionButtonVisibilityProperty, value); }
        }

        public string EmptyText
        {
            get { return (string)GetValue(EmptyTextProperty); }
            set { SetValue(EmptyTextProperty, value); }
        }
    }

    public class RadBusyIndicator : ContentControl
    {
        /// <summary>
        /// IsBusy and BusyContent are only stored here, and no busy overlay is ever drawn, unlike
        /// Telerik's indicator.
        /// </summary>
        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register("IsBusy", typeof(bool), typeof(RadBusyIndicator));
        public static readonly DependencyProperty BusyContentProperty =
            DependencyProperty.Register("BusyContent", typeof(object), typeof(RadBusyIndicator));

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public object BusyContent
        {
            get { return GetValue(BusyContentProperty); }
            set { SetValue(BusyContentProperty, value); }
        }
    }

    public class Theme { }

    public class Windows8Theme : Theme { }

    public static class StyleManager
    {
        /// <summary>
        /// Setting ApplicationTheme changes nothing on screen in this stub, whereas in Telerik it
        /// sets the theme the controls use.
        /// </summary>
        public static Theme ApplicationTheme { get; set; }
    }

    public static class ChildrenOfTypeExtensions
    {
        /// <summary>The first descendant of type T in the visual tree, depth first, or null.</summary>
        public static T FindChildByType<T>(this DependencyObject element) where T : DependencyObject
        {
            if (element == null) return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                var found = child as T ?? child.FindChildByType<T>();
                if (found != null) return found;
            }
            return null;
        }
    }
}
