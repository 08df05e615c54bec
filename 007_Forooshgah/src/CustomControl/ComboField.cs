/*
 * Wraps a RadComboBox, found in the control template as PART_Editor, inside a FieldBase, so
 * combo-box settings can be set on the field and selection events come from the field itself. Most
 * combo properties are re-exposed by adding this class as an owner of the existing dependency
 * properties. OnApplyTemplate attaches to the inner box, copies the filtering flag to it and may
 * replace the empty text. After that, the inner box's SelectionChanged and DropDownClosed are
 * re-raised as this control's own routed events.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls;

namespace Forooshgah.CustomControl
{
    /// <summary>
    /// A template applied to this control is expected to contain a RadComboBox named PART_Editor.
    /// Without it the field still loads, but it raises no selection or drop-down events.
    /// </summary>
    [TemplatePart(Name = PART_Editor, Type = typeof(RadComboBox))]
    public class ComboField : FieldBase
    {
        #region control template

        private const string PART_Editor = "PART_Editor";

        /// <summary>
        /// Inner combo box from the current template; null before the template is applied or when
        /// the template has no matching part.
        /// </summary>
        private RadComboBox _comboBox;
        #endregion

        #region events

        public override void OnApplyTemplate()
        {
            // Handlers are detached from the previous inner box first, so a re-applied template
            // does not leave the old box still raising events through this control.
            if (_comboBox != null)
            {
                _comboBox.SelectionChanged -= OnComboBoxSelectionChanged;
                _comboBox.DropDownClosed -= OnComboBoxDropDownClosed;
            }

            _comboBox = GetTemplateChild(PART_Editor) as RadComboBox;

            if (_comboBox != null)
            {
                _comboBox.SelectionChanged += OnComboBoxSelectionChanged;
                _comboBox.DropDownClosed += OnComboBoxDropDownClosed;

                // Filtering is copied once here; a later change to IsFilteringEnabled is not
                // pushed to the inner box by this method.
                _comboBox.IsFilteringEnabled = IsFilteringEnabled;
            }

            // When the clear-selection button is visible, EmptyText takes the button's content,
            // which defaults to the text in ClearSelectionButtonContentProperty's metadata. Any
            // EmptyText set earlier is overwritten.
            if (ClearSelectionButtonVisibility == Visibility.Visible)
            {
                EmptyText = ClearSelectionButtonContent;
            }

            base.OnApplyTemplate();
        }

        private void _comboBox_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _comboBox.IsDropDownOpen = true;
        }

        private void _comboBox_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void OnComboBoxDropDownClosed(object sender, EventArgs e)
        {
            // Focus returns to this field after the list closes, and then listeners on the field
            // are told through its bubbling DropDownClosed event.
            Focus();
            RaiseEvent(new RoutedEventArgs(DropDownClosedEvent, e));
        }

        private void OnComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Re-raised with the same removed and added item lists, so handlers attached to this
            // field see exactly what the inner box reported.
            RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent, e.RemovedItems, e.AddedItems));
        }
        #endregion

        #region dependecy properties

        /// <summary>
        /// AddOwner reuses the existing property identifiers instead of registering new ones, so
        /// defaults and behaviour come from the original owner unless metadata is given below.
        /// </summary>
        public static DependencyProperty ItemsSourceProperty =
            ItemsControl.ItemsSourceProperty.AddOwner(typeof(ComboField));

        public static DependencyProperty TextSearchModeProperty =
            RadComboBox.TextSearchModeProperty.AddOwner(typeof(ComboField));

        public static DependencyProperty IsFilteringEnabledProperty =
            RadComboBox.IsFilteringEnabledProperty.AddOwner(typeof(ComboField));

        public static DependencyProperty IsEditableProperty =
            RadComboBox.IsEditableProperty.AddOwner(typeof(ComboField));

        public static DependencyProperty SelectedValuePathProperty =
            Selector.SelectedValuePathProperty.AddOwner(typeof(ComboField));

        public static DependencyProperty DisplayMemberPathProperty =
            ItemsControl.DisplayMemberPathProperty.AddOwner(typeof(ComboField));

        /// <summary>
        /// A default of -1 means no item is selected.
        /// </summary>
        public static DependencyProperty SelectedIndexProperty =
            Selector.SelectedIndexProperty.AddOwner(
                typeof(ComboField), new PropertyMetadata(-1));

        /// <summary>
        /// Binds two-way by default, so a plain binding on SelectedItem writes the user's choice
        /// back to the source.
        /// </summary>
        public static DependencyProperty SelectedItemProperty =
            Selector.SelectedItemProperty.AddOwner(typeof(ComboField),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static DependencyProperty ClearSelectionButtonContentProperty =
            RadComboBox.ClearSelectionButtonContentProperty.AddOwner(
                typeof(ComboField),
                new PropertyMetadata("همه موارد"));

        public static DependencyProperty ClearSelectionButtonVisibilityProperty =
            RadComboBox.ClearSelectionButtonVisibilityProperty.AddOwner(
                typeof(ComboField));

        public static DependencyProperty HorizontalContentAlignmentProperty =
            Control.HorizontalContentAlignmentProperty.AddOwner(typeof(ComboField));

        public static DependencyProperty EmptyTextProperty =
            RadComboBox.EmptyTextProperty.AddOwner(typeof(ComboField));

        #endregion

        #region events

        /// <summary>
        /// Shares Selector's SelectionChanged routed event, so handlers registered for that event
        /// on ancestors also receive this field's notifications.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent =
            Selector.SelectionChangedEvent.AddOwner(typeof(ComboField));

        public static readonly RoutedEvent DropDownClosedEvent =
            EventManager.RegisterRoutedEvent("DropDownClosed", RoutingStrategy.Bubble,
                typeof(RoutedEvent), typeof(ComboField));

        #endregion

        #region routed events

        /// <summary>
        /// CLR wrapper so XAML and code can attach handlers to the routed event with +=.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        public event RoutedEventHandler DropDownClosed
        {
            add { AddHandler(DropDownClosedEvent, value); }
            remove { RemoveHandler(DropDownClosedEvent, value); }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Each wrapper below reads and writes only through its dependency property, so bindings,
        /// styles and template bindings all see the same value.
        /// </summary>
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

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

        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        public string SelectedValuePath
        {
            get { return (string)GetValue(SelectedValuePathProperty); }
            set { SetValue(SelectedValuePathProperty, value); }
        }

        public string DisplayMemberPath
        {
            get { return (string)GetValue(DisplayMemberPathProperty); }
            set { SetValue(DisplayMemberPathProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }

            set { SetValue(ItemsSourceProperty, value); }
        }

        public string ClearSelectionButtonContent
        {
            get { return (string)GetValue(ClearSelectionButtonContentProperty); }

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

        public HorizontalAlignment HorizontalContentAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty); }

            set { SetValue(HorizontalContentAlignmentProperty, value); }
        }


        #endregion
    }
}
