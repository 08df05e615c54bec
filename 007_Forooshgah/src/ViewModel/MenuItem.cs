/*
 * Menu entry view model whose shown and enabled state come from its own permission fixed at
 * construction, or from its submenu's permission.
 */
using System.Windows;

namespace Forooshgah.ViewModel
{
    class MenuItem : ViewModel
    {
        public MenuItem(bool hasPermission, Visibility visible = Visibility.Visible)
        {
            HasPermission = hasPermission;
            Visible = visible;
        }

        public ViewId View { get; set; }
        public string Text { get; set; }
        public string Group { get; set; }
        public MenuItem Submenu { get; set; }
        public object ExtendedValue { get; set; }
        public override bool HasPermission { get; }
        public Visibility Visible { get; set; }
        public bool IsVisibled
        {
            get
            {
                // Needs a permission and Visible equal to Visible; a submenu-permitted item set to
                // Collapsed still returns false.
                return ((HasPermission || (Submenu != null && Submenu.HasPermission)) && (Visible == Visibility.Visible));
            }
        }
        public bool IsEnabled
        {
            get
            {
                // Unlike IsVisibled, this ignores Visible.
                return (HasPermission || (Submenu != null && Submenu.HasPermission));
            }
        }
    }
}
