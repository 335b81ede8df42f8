/*
 * Configures the shared ItemsViewModel for the Storico archive of Stock records with
 * LoadDescending set. Before the base handles each loaded Stock, it marks the stock IsEsaurito and
 * SwitchEsaurito.
 */
using BrivoTia.Models;
using BrivoTia.Persist;
using BrivoTia.Services;

namespace BrivoTia.ViewModels
{
    public class StoricoModelView : ItemsViewModel<Models.Stock>
    {
        public StoricoModelView ()
        {
            Title = "Storico";
            SubscribeString = "ArchivioStock";
            DataStoreName = "UWP_Storico";
            LoadDescending = true;
        }

        protected override void Caricamento(Models.Item item)
        {
            if (item is Stock a) {
                // Each flag is written only when it is still false.
                if (!a.IsEsaurito)
                    a.IsEsaurito = true;
                if (!a.SwitchEsaurito)
                    a.SwitchEsaurito = true;
            }
            base.Caricamento(item);
        }
    }
}
