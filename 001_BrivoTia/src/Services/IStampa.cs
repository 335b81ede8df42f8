/*
 * Prints a Lotto with a copy count, prints or sends an item or a list to a recipient Contatto, and
 * prints a titled list. Each call takes the calling Page and returns a Task of bool.
 */
using System.Threading.Tasks;

using Xamarin.Forms;

using BrivoTia.Models;
using System.Collections.Generic;
using BrivoTia.Models.Documenti;

namespace BrivoTia.Services
{
    public interface IStampa
    {
        Task<bool> Stampa(Lotto page, Page parent, int numcopies);
        Task<bool> Stampa(Item item, Contatto destinatario, Page parent);
        Task<bool> StampaLista(Item[] items, Contatto destinatario, Page parent);
        Task<bool> Invia(Item item, Contatto destinatario, Page parent);
        Task<bool> Stampa(List<Item> list, string titolo, string sottotitolo, Contatto destinatario, Page parent);
    }
}
