/*
 * Maps a CodiceIVA to its position in AppManager.CodiciIVA.Items and maps a position back to the
 * code, so a list index can be bound to a document's VAT code.
 */
using BrivoTia.Models;
using BrivoTia.Services;
using System;
using System.Linq;
using Xamarin.Forms;

namespace BrivoTia.Converters
{
    class IVAConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null input, input that is not a CodiceIVA, or a code missing from the list all give
            // -1.
            if (value == null)
                return -1;
            CodiceIVA code = value as CodiceIVA;
            if (code == null)
                return -1;

            // The match is on Id, so another instance with the same Id still finds its slot.
            CodiceIVA temp = AppManager.CodiciIVA.Items.Where(o => o.Id == code.Id).FirstOrDefault();
            if (temp == null)
                return -1;
            return AppManager.CodiciIVA.Items.IndexOf(temp);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int temp = (int)value;
            // The value must be a boxed int. With three codes, 0 to 2 return a code and 3 or -1
            // return null.
            if (temp < AppManager.CodiciIVA.Items.Count && temp >= 0)
                return AppManager.CodiciIVA.Items[temp];
            return null;
        }
    }
}
