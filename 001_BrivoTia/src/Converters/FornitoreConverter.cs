/*
 * Turns a Lotto or a supplier id into the supplier's display text by matching Id in
 * AppManager.Fornitori.Items. Null input or no match gives an empty string, and ConvertBack
 * returns its input unchanged.
 */
using BrivoTia.Services;
using BrivoTia.Models;
using System;
using System.Linq;
using Xamarin.Forms;

namespace BrivoTia.Converters
{
    class FornitoreConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return "";

            // Exact type test: a Lotto shows the supplier's Nome, while an id goes to the other
            // branch and shows Text.
            if(value.GetType() == typeof(Lotto))
            {
                Lotto lotto = value as Lotto;
                if (lotto == null)
                    return "";
                Fornitore fornitore = AppManager.Fornitori.Items.FirstOrDefault(o => o.Id == lotto.IdFornitore);
                return fornitore?.Nome??"";
            }
            else
            {
                Fornitore fornitore = AppManager.Fornitori.Items.FirstOrDefault(o => o.Id == value.ToString());
                return fornitore?.Text??"";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
