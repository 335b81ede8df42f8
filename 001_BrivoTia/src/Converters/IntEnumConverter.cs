/*
 * Converts an enum to its int value and an int back to an enum of targetType. Any other input
 * gives 0 in both directions.
 */
using System;

namespace BrivoTia.Converters
{
    using System;
    using System.Globalization;
    using Xamarin.Forms;

    public class IntEnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Enum)
                return (int) value;
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Enum.ToObject needs targetType to be an enum type.
            if (value is int)
                return Enum.ToObject(targetType, value);
            return 0;
        }
    }
}
