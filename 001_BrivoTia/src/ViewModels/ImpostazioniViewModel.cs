using System;
using System.Linq;
using BrivoTia.Models;
using Xamarin.Forms;

namespace BrivoTia.ViewModels
{
    /// <summary>
    /// Settings, one Impostazione per code, each value kept as JSON text.
    /// </summary>
    public class ImpostazioniViewModel : ItemsViewModel<Impostazione>
    {
        public ImpostazioniViewModel ()
        {
            Title = "Impostazioni";
            SubscribeString = "Impostazione";
            DataStoreName = "UWP_Impostazioni";
        }

        /// <summary>
        /// The stored value; for a code never saved, the type's default, or a new object of a
        /// class type (such as the company data, which the settings page fills in).
        /// </summary>
        public T GetImpostazione<T>(string codice)
        {
            var imp = Items.FirstOrDefault(o => o.Codice == codice);
            if (imp == null || imp.Valore == null)
                return typeof(T).IsClass && typeof(T) != typeof(string) ? Activator.CreateInstance<T>() : default;
            return Serializzatore<T>.DeserializzaString(imp.Valore);
        }

        public void SalvaImpostazione<T>(string codice, T valore)
        {
            var imp = Items.FirstOrDefault(o => o.Codice == codice);
            if (imp == null)
            {
                imp = new Impostazione() { Id = Guid.NewGuid().ToString(), Codice = codice, Valore = Serializzatore<T>.SerializzaString(valore) };
                MessagingCenter.Send(imp, "Add" + SubscribeString);
            }
            else
            {
                imp.Valore = Serializzatore<T>.SerializzaString(valore);
                MessagingCenter.Send(imp, "Edit" + SubscribeString);
            }
        }
    }
}
