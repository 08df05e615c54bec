/*
 * Implements a TextBox for amounts that removes letters as they are typed and rewrites the text
 * when focus changes. When App.RialToToman is set, focusing passes the whole part through
 * Converter.UnitPriceConverter and rounds the result, and leaving the box multiplies the text by
 * ten. Otherwise focusing only drops the fractional part, and leaving changes nothing.
 */
namespace Forooshgah.CustomControl
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;

    public class CustomMaskedInput : TextBox
    {

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            try
            {
                var regex = new Regex("[A-Za-z]+");
                // Only the part before the first dot is checked for letters, but the whole text is
                // then cut down to its digits, dot included: "12a.5" becomes "125".
                if (regex.IsMatch(this.Text.Split('.')[0]))
                {
                    // Setting Text raises OnTextChanged again; that second pass finds no letters
                    // and leaves the text alone.
                    Text = new string(this.Text.Where(char.IsDigit).ToArray());
                }
            }
            catch (Exception exception)
            {
                Console.Write(exception);
            }
        }
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            try
            {
                if (App.RialToToman != null && App.RialToToman.Value)
                {
                    var regex = new Regex("[0-9]");
                    // The converter runs only when the whole part contains a digit.
                    if (regex.IsMatch(Text.Split('.')[0]))
                    {
                        var unitPriceConverter = new Converter.UnitPriceConverter();
                        // The call passes true as the converter parameter and a null culture.
                        var price = unitPriceConverter.Convert(Text.Split('.')[0], null, true, null);
                        Text = Math.Round((double)price, 0).ToString();
                    }
                }
                else
                {
                    var price = Convert.ToDouble(Text.Split('.')[0]);
                    Text = Math.Round(price, 0).ToString();
                }
            }
            catch (Exception)
            {
                // A whole part that is empty or not numeric is left as it is.
                if (double.TryParse(Text.Split('.')[0], out var price))
                    Text = Math.Round(price, 0).ToString();
            }
        }
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            try
            {
                if (App.RialToToman != null && App.RialToToman.Value)
                {
                    // The amount becomes ten times larger, e.g. "1250" becomes "12500" and "12.5"
                    // becomes "125.0"; text that is no number gets a zero appended. It runs before
                    // base, so LostFocus listeners see the new text.
                    Text = decimal.TryParse(Text, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var toman) ? (toman * 10).ToString(CultureInfo.InvariantCulture) : Text + "0";
                }
            }
            catch (Exception)
            {
            }
            base.OnLostFocus(e);
        }
    }
}
