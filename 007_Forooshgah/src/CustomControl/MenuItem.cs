/*
 * Implements the item container used by Menu. On a left-button release it deselects the item
 * currently selected in its parent Menu and makes itself the selected item, which causes Menu to
 * show its popup. It shares Selector's IsSelected property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Forooshgah.CustomControl
{
    public class MenuItem : HeaderedContentControl
    {
        private Menu _parent;

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(Geometry), typeof(MenuItem));

        public static readonly DependencyProperty IsSelectedProperty =
            System.Windows.Controls.Primitives.Selector.IsSelectedProperty.AddOwner(typeof(MenuItem));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public Geometry Icon
        {
            get { return (Geometry)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            // The parent is looked up on the first click and then cached. The container must sit
            // inside a Menu, or the cast or the next line throws.
            if (_parent == null)
                _parent = (Menu)ItemsControl.ItemsControlFromItemContainer(this);

            var selectedItem = _parent.SelectedItem as MenuItem;

            if (selectedItem != null && selectedItem.IsSelected)
                selectedItem.IsSelected = false;

            // Clicking the item that is already selected clears its flag and sets it again, so it
            // stays selected.
            IsSelected = true;

            // Setting SelectedItem raises Menu.OnSelectionChanged, which makes the popup visible.
            _parent.SelectedItem = this;
        }
    }
}
