/*
 * Implements an abstract control base with Label, Icon and IsReadOnly dependency properties for
 * field controls. Label and Icon default to null. IsReadOnly reuses the text-box read-only
 * property and defaults to false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Forooshgah.CustomControl
{
    public abstract class FieldBase : Control
    {

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public object Icon
        {
            get { return GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }


        /// <summary>
        /// Label
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(FieldBase));

        /// <summary>
        /// Icon
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(object), typeof(FieldBase));

        /// <summary>
        /// Added with the Inherits option, so a value set on a FieldBase flows down to elements
        /// below it in the tree that have no local value of their own.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            TextBoxBase.IsReadOnlyProperty.AddOwner(typeof(FieldBase),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

    }
}
