/*
 * Check box that is visible only when the role returned for
 * ForooshgahContext.LoggedInSandooghdar.User holds a permission whose name equals the string in
 * its attached Permission property; otherwise it is hidden.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Forooshgah.CustomControl
{
    internal class CustomCheckBox : CheckBox
    {
        public static DependencyProperty PermissionProperty = DependencyProperty.RegisterAttached("Permission", typeof(string), typeof(CustomCheckBox));

        public static void SetPermission(DependencyObject element, string value)
        {
            element.SetValue(PermissionProperty, value);
        }
        public static string GetPermission(DependencyObject element)
        {
            return (string)element.GetValue(PermissionProperty);
        }

        public override void EndInit()
        {
            // The check runs after base EndInit, when XAML has set all properties, so the
            // Permission value is already available.
            base.EndInit();
            Checkpermission();
        }

        public void Checkpermission()
        {
            string Locker = GetPermission(this);

            SMERole _Role = Extensions.GetRole(ForooshgahContext.LoggedInSandooghdar.User);

            bool TheUserHasTheAccess = false;

            var PermissionList = new System.Collections.Generic.List<Permission>(_Role.RolePermissions);

            for (int i = 0; i < PermissionList.Count; i++)
            {
                // Exact, case-sensitive match. The scan stops at the first permission with that
                // name, and a missing Permission value matches none.
                if (PermissionList[i].Name.Equals(Locker))
                {
                    TheUserHasTheAccess = true;
                    break;
                }

            }
            if (TheUserHasTheAccess)
            {
                this.Visibility = Visibility.Visible;
            }
            else
            {
                // Hidden rather than Collapsed, so the check box still takes up its layout space.
                this.Visibility = Visibility.Hidden;
            }
        }
    }
}
