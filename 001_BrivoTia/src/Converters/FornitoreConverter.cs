using BrivoTia.Services;
using BrivoTia.Models;
using System;
using System.Linq;
using Xamarin.Forms;

namespace BrivoTia.Converters
{
    /// <summary>
    /// Shows a supplier from a lot or from a supplier id.
    /// </summary>
    class FornitoreConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return "";

            if(value.GetType() == typeof(Lotto))
            {
                Lotto _chino = value as Lotto;
                if (_chino == null)
                    return "";
                Fornitore temp1 = AppManager.Fornitori.Items.FirstOrDefault(o => o.Id == _chino.IdFornitore);
                // For a lot the supplier's Nome is shown; for an id its Text, so the two paths can
                // differ.
                return temp1?.Nome??"";
            }
            else
            {
                // An unknown id yields an empty string.
                Fornitore temp = AppManager.Fornitori.Items.FirstOrDefault(o => o.Id == value.ToString());
                return temp?.Text??"";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
