/*
 * Shows a value's text after applying the Strip string extension, and null stays null. ConvertBack
 * returns the edited value unchanged, so Strip runs only on display.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BrivoTia.Converters
{
    public class StripConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;
            return value.ToString().Strip();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
