/*
 * Implements a content control that uses the same Label and Icon dependency properties as
 * FieldBase. AddOwner shares the property identifiers and their null defaults between the two
 * types.
 */
using System.Windows;
using System.Windows.Controls;

namespace Forooshgah.CustomControl
{
    public sealed class Field : ContentControl
    {

        /// <summary>
        /// Label
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            FieldBase.LabelProperty.AddOwner(typeof(Field));

        /// <summary>
        /// Icon
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            FieldBase.IconProperty.AddOwner(typeof(Field));

        /// <summary>
        /// Untyped, so any object can serve as the icon; it defaults to null.
        /// </summary>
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
    }
}
