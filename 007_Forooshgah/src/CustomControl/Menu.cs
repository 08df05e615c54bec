/*
 * Implements a selector menu whose template provides a bar, a popup and a scroll viewer. Selecting
 * an item shows the popup. Leaving the menu, or leaving both the bar and the popup, hides the
 * popup and clears the selection. Inside the scroll viewer, a press in the viewport records a
 * point, the first move captures the mouse while the button is held, and later moves scroll the
 * content with the pointer until release.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Forooshgah.CustomControl
{
    [TemplatePart(Name = "PART_Popup", Type = typeof(UIElement)),
    TemplatePart(Name = "PART_MenuBar", Type = typeof(UIElement)),
    TemplatePart(Name = "PART_ScrollViewer", Type = typeof(ScrollViewer))]
    public class Menu : System.Windows.Controls.Primitives.Selector
    {
        private const string PART_Popup = "PART_Popup";

        private const string PART_MenuBar = "PART_MenuBar";

        private const string PART_ScrollViewer = "PART_ScrollViewer";

        public static readonly DependencyProperty ContentProperty =
            ContentControl.ContentProperty.AddOwner(typeof(Menu));

        private UIElement _popup;

        private UIElement _menuBar;

        private ScrollViewer _scrollViewer;

        /// <summary>
        /// The last pointer position during a drag-scroll; null when no drag is active.
        /// </summary>
        private Point? _lastDragPoint;

        /// <summary>
        /// Set on press so that mouse capture is taken on the first move rather than on the press
        /// itself.
        /// </summary>
        private bool _shouldCapture;


        /// <summary>
        /// Handlers are removed from the previous template's parts before the new parts are
        /// fetched, so re-templating neither doubles handlers nor leaves the old parts attached.
        /// Each part is optional here, but HidePopup and OnSelectionChanged use the popup part
        /// without checking for null.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (_popup != null)
                _popup.MouseLeave -= OnMouseLeave;

            if (_menuBar != null)
                _menuBar.MouseLeave -= OnMouseLeave;

            if (_scrollViewer != null)
            {
                _scrollViewer.MouseMove -= OnMouseMove;
                _scrollViewer.PreviewMouseLeftButtonUp -= OnMouseLeftButtonUp;
                _scrollViewer.PreviewMouseLeftButtonDown -= OnMouseLeftButtonDown;

            }

            _popup = GetTemplateChild(PART_Popup) as UIElement;

            if (_popup != null)
                _popup.MouseLeave += OnMouseLeave;

            _menuBar = GetTemplateChild(PART_MenuBar) as UIElement;

            if (_menuBar != null)
                _menuBar.MouseLeave += OnMouseLeave;

            _scrollViewer = GetTemplateChild(PART_ScrollViewer) as ScrollViewer;

            if (_scrollViewer != null)
            {
                _scrollViewer.MouseMove += OnMouseMove;
                _scrollViewer.PreviewMouseLeftButtonUp += OnMouseLeftButtonUp;
                _scrollViewer.PreviewMouseLeftButtonDown += OnMouseLeftButtonDown;
            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (_shouldCapture)
            {
                if (Mouse.LeftButton == MouseButtonState.Pressed)
                {
                    _scrollViewer.Cursor = Cursors.SizeNS;
                    Mouse.Capture(_scrollViewer);
                }
                _shouldCapture = false;
            }

            if (_lastDragPoint.HasValue)
            {
                // The content moves with the pointer: from (100,50) to (100,30), yChange is -20
                // and the vertical offset grows by 20.
                var newPosition = e.GetPosition(_scrollViewer);
                var xChange = newPosition.X - _lastDragPoint.Value.X;
                var yChange = newPosition.Y - _lastDragPoint.Value.Y;
                _lastDragPoint = newPosition;
                _scrollViewer.ScrollToHorizontalOffset(_scrollViewer.HorizontalOffset - xChange);
                _scrollViewer.ScrollToVerticalOffset(_scrollViewer.VerticalOffset - yChange);
            }


        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var pos = e.GetPosition(_scrollViewer);
            // Only presses inside the viewport start a drag, so presses on the scroll bars beside
            // or below it do not.
            if (pos.X <= _scrollViewer.ViewportWidth && pos.Y < _scrollViewer.ViewportHeight)
            {
                _shouldCapture = true;
                _lastDragPoint = pos;
            }
        }

        /// <summary>
        /// Runs on every release, whether or not a drag was in progress.
        /// </summary>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _scrollViewer.Cursor = Cursors.Arrow;
            _scrollViewer.ReleaseMouseCapture();
            _lastDragPoint = null;
        }

        /// <summary>
        /// Menu got mouse leave event.
        /// </summary>
        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            // A part that is missing counts as not hovered; moving from the bar into the popup
            // keeps the popup open.
            if (_popup?.IsMouseOver != true && _menuBar?.IsMouseOver != true)
                HidePopup();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Items are wrapped in MenuItem containers, and MenuItem selects itself through its
            // parent Menu.
            return new MenuItem();
        }

        /// <summary>
        /// Content property
        /// </summary>

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        private void HidePopup()
        {
            // Needs the PART_Popup part; without it this line throws.
            _popup.Visibility = Visibility.Hidden;

            var selectedItem = SelectedItem as MenuItem;

            // The IsSelected flag on the container is cleared before SelectedItem, so no item
            // still appears selected.
            if (selectedItem != null)
                selectedItem.IsSelected = false;
            SelectedItem = null;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // Leaving the whole control hides the popup without checking which part the pointer is
            // over.
            HidePopup();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            // This only shows the popup; clearing the selection does not hide it here, since
            // HidePopup does that.
            if (SelectedItem != null)
                _popup.Visibility = Visibility.Visible;

        }

    }
}
