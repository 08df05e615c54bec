/*
 * Provides four independent WPF helpers: a grid column that shows each row's 1-based position, a
 * watermark text box that raises an event only after typing pauses, attached properties for an
 * integer tag and a shortcut key, and extension methods that turn a TextMode into a
 * character-class pattern. SearchTextBox restarts one WinForms timer on every text change, so
 * DelayedTextChanged fires once, DelayedTextChangedTimeout milliseconds after the last keystroke.
 * The types share no state.
 */
namespace Forooshgah.CustomControl
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;
    using GridViewColumn = Telerik.Windows.Controls.GridViewColumn;

    class RowNumberColumn: GridViewColumn
    {
        public override FrameworkElement CreateCellElement(GridViewCell cell, object dataItem)
        {
            // A cell that already holds a TextBlock reuses it, so only its text changes; otherwise
            // a new one is made.
            var textBlock = cell.Content as TextBlock;
            if (textBlock == null)
            {
                textBlock = new TextBlock();
            }
            // The number is the item's index in the grid's Items plus one, so the third item shows
            // "3"; an item not found gives -1 and shows "0".
            textBlock.Text = string.Format("{0}", this.DataControl.Items.IndexOf(dataItem) + 1);
            return textBlock;
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            // Once the column is attached to a grid, it listens to that grid's item collection, so
            // rows below a removed one are renumbered.
            if (args.PropertyName == "DataControl")
            {
                if (this.DataControl != null && this.DataControl.Items != null)
                {
                    this.DataControl.Items.CollectionChanged += (s, e) =>
                    {
                        // Only removals cause a Refresh; other collection changes don't trigger
                        // one here.
                        if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
                            Refresh();
                    };
                }
            }
        }
    }

    public class SearchTextBox : RadWatermarkTextBox
    {
        /// <summary>
        /// Made on the first text change and replaced when the timeout has changed; it stays null
        /// until the user types.
        /// </summary>
        System.Windows.Forms.Timer _delayedTextChangedTimer;

        static SearchTextBox()
        {
            // Points the default style key at this type, so a theme style keyed by SearchTextBox
            // is applied instead of the base control's style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchTextBox),
                new FrameworkPropertyMetadata(typeof(SearchTextBox)));
        }

        public SearchTextBox()
        {
            this.TextChanged += OnTextChanged;
            this.Unloaded += SearchTextBox_Unloaded;

            // Milliseconds. The value must be at least 1, because the WinForms timer rejects
            // smaller intervals when one is set.
            this.DelayedTextChangedTimeout = 500;
        }

        void SearchTextBox_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_delayedTextChangedTimer != null)
            {
                _delayedTextChangedTimer.Stop();
                _delayedTextChangedTimer.Dispose();
            }
        }

        void OnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            InitializeDelayedTextChangedEvent();
        }

        public int DelayedTextChangedTimeout { get; set; }

        void OnDelayedTextChanged(EventArgs e)
        {
            if (DelayedTextChanged != null) DelayedTextChanged(this, e);
        }

        /// <summary>
        /// Stop followed by Start restarts the countdown, so typing "abc" quickly yields a single
        /// tick 500 ms after the "c".
        /// </summary>
        void InitializeDelayedTextChangedEvent()
        {
            if (_delayedTextChangedTimer != null)
            {
                _delayedTextChangedTimer.Stop();
            }

            // A new timer is built on first use, or when DelayedTextChangedTimeout differs from
            // the current timer's interval, so a changed timeout takes effect on the next
            // keystroke.
            if (_delayedTextChangedTimer == null || (_delayedTextChangedTimer.Interval != this.DelayedTextChangedTimeout))
            {
                _delayedTextChangedTimer = new System.Windows.Forms.Timer();
                _delayedTextChangedTimer.Tick += HandleDelayedTextChangedTimerTick;
                _delayedTextChangedTimer.Interval = this.DelayedTextChangedTimeout;
            }

            _delayedTextChangedTimer.Start();
        }

        /// <summary>
        /// The timer stops itself on its first tick, so each pause in typing raises
        /// DelayedTextChanged only once.
        /// </summary>
        void HandleDelayedTextChangedTimerTick(object sender, EventArgs e)
        {
            (sender as System.Windows.Forms.Timer).Stop();

            OnDelayedTextChanged(EventArgs.Empty);
        }

        public event EventHandler DelayedTextChanged;
    }

      internal static class Tags
        {
            /// <summary>
            /// Attached int property with no metadata, so an element that never set it reads 0.
            /// </summary>
            public static readonly DependencyProperty IntegerTagProperty =
                      DependencyProperty.RegisterAttached("IntegerTag", typeof(int), typeof(Tags));

        public static int GetIntegerTag(DependencyObject d)
        {
            return (int)d.GetValue(IntegerTagProperty);
        }
        public static void SetIntegerTag(DependencyObject d, int value)
        {
            d.SetValue(IntegerTagProperty, value);

        }

        /// <summary>
        /// Attached string property; an element that never set it reads null.
        /// </summary>
        public static readonly DependencyProperty ShortcutKeyProperty =
            DependencyProperty.RegisterAttached("ShortcutKey", typeof(string), typeof(Tags));

        public static void SetShortcutKey(DependencyObject element, string value)
        {
            element.SetValue(ShortcutKeyProperty, value);
        }
        public static string GetShortcutKey(DependencyObject element)
        {
            return (string)element.GetValue(ShortcutKeyProperty);
        }
    }

    /// <summary>
    /// <see cref="TextBox"/> mode.
    /// </summary>
    internal static class TextModeExtensions
    {
        /// <summary>
        /// Converts <see cref="TextMode"/> to regular expression.
        /// </summary>
        /// <param name="this">The <see cref="TextMode"/> instance.</param>
        /// <returns>Returns regular expression pattern.</returns>
        public static string ToRegexPattern(this TextMode @this)
        {
            // The patterns have no ^ or $ anchors, and Normal gives null, meaning there is no
            // pattern for that mode.
            switch (@this)
            {
                case TextMode.Precentage:
                case TextMode.Decimal:
                    // Precentage and Decimal share one set of digits and dots, the same set Ip
                    // uses.
                    return "[0-9\\.]+";
                case TextMode.Integer:
                    return "[0-9]+";
                case TextMode.Alphabet:
                    return "[A-Za-z]+";
                case TextMode.AlphaNumeric:
                    // Also allows the hyphen.
                    return "[A-Za-z0-9-]+";
                case TextMode.Normal:
                    return null;
                case TextMode.Ip:
                    return @"[0-9\.]+";
                default:
                    // An enum value not listed here, such as a cast integer, throws.
                    throw ExceptionHelper.UnexpectedValue(@this);
            }
        }

        public static bool IsNumeric(this TextMode @this)
        {
            // Ip is not counted as numeric, even though its pattern allows only digits and dots.
            return @this == TextMode.Decimal || @this == TextMode.Integer || @this == TextMode.Precentage;
        }
    }

}
