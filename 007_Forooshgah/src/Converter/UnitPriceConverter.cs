using System;
using System.Globalization;

namespace Forooshgah.Converter
{
    /// <summary>
    /// Amounts are stored in rials; when App.RialToToman is on they are shown in tomans (a tenth).
    /// </summary>
    public class UnitPriceConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var amount = System.Convert.ToDouble(value);
            return App.RialToToman == true ? amount / 10 : amount;
        }
    }

    /// <summary>The unit's name in a caption (the parameter): "ریال" becomes "تومان" when App.RialToToman is on.</summary>
    public class UnitConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = parameter?.ToString() ?? "";
            return App.RialToToman == true ? text.Replace("ریال", "تومان") : text;
        }
    }
}
