using System;
using System.Globalization;

namespace Forooshgah.Converter
{
    /// <summary>The text shown for an enum value back to the value.</summary>
    public class LocalizationConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            Enum.Parse(targetType, value.ToString());
    }
}
