using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace BrivoTia.Converters
{
    /// <summary>
    /// Formats amounts in the current culture's currency and reads typed text back.
    /// </summary>
    public class CurrencyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;
            // The value's text must parse as a decimal, or this throws.
            decimal d = decimal.Parse(value.ToString());
            return d.ToString("c");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double c;
            // Dots become the culture's decimal separator before parsing, so "12.50" is read as
            // twelve and a half whether the comma or the dot is the decimal separator.
            if (double.TryParse(value.ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator),NumberStyles.Currency,CultureInfo.CurrentCulture,out c))
                return (decimal)c;
            
            // Fallback: keeps digits only and reads them as cents, e.g. "1a250" gives 12.50;
            // empty, overlong or zero input gives 0.
            var cifre = Regex.Replace(value.ToString(), "\\D", "");
            if (cifre.Length == 0)
                return 0.0m;
            long result;
            if (!long.TryParse(cifre, out result))
                return 0.0m;
            if (result <=0)
                return 0.0m;
            return result / 100m;
        }
    }
}
