/*
 * Turns a Pesata or a customer id into the customer's display text for Xamarin.Forms bindings by
 * finding the matching Id in AppManager.Clienti.Items. Null input or an unknown customer yields an
 * empty string. ConvertBack returns its input unchanged.
 */
using BrivoTia.Services;
using BrivoTia.Models;
using System;
using System.Linq;
using Xamarin.Forms;

namespace BrivoTia.Converters
{
    class ClienteConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return "";
            // The type must match exactly, so an instance of a type derived from Pesata falls to
            // the id branch.
            if (value.GetType() == typeof(Pesata))
            {
                Pesata pes = value as Pesata;
                // A return to the supplier shows a fixed label in place of the customer lookup by
                // IdCliente.
                if (pes.Causale == CausalePesata.ResoAlFornitore)
                    return "RESO AL FORNITORE";
                else
                {
                    Cliente cliente = AppManager.Clienti.Items.FirstOrDefault(o => o.Id == pes.IdCliente);
                    return cliente?.Text ?? "";
                }
            }
            else
            {
                Cliente cliente = AppManager.Clienti.Items.FirstOrDefault(o => o.Id == value.ToString());
                return cliente?.Text ?? "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
