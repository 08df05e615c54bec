/*
 * Converts between configuration strings and Type objects in both directions.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Forooshgah.Log.Logger
{
    /// <summary>Reads a type from its assembly-qualified name in the config (the loggers' "type").</summary>
    public class CustomTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) =>
            sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) =>
            value is string name ? Type.GetType(name, true) : base.ConvertFrom(context, culture, value);

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) =>
            destinationType == typeof(string) && value is Type type ? type.AssemblyQualifiedName : base.ConvertTo(context, culture, value, destinationType);
    }
}
