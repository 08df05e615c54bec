using System;
using System.Globalization;
using System.Linq;

namespace Forooshgah.Converter
{
    /// <summary>The title (Onvan) of a good, given the good or its ID.</summary>
    public class KalaToOnvanKalaConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Kala kala)
                return kala.Onvan;
            if (value == null)
                return null;
            var id = System.Convert.ToInt32(value);
            return ForooshgahContext.Kala.Where(k => k.ID == id).Select(k => k.Onvan).FirstOrDefault();
        }
    }
}
