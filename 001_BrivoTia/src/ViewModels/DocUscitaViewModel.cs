using System;
using System.Collections.ObjectModel;
using System.Linq;
using BrivoTia.Models.Documenti;
using Xamarin.Forms;

namespace BrivoTia.ViewModels
{
    /// <summary>
    /// Outgoing documents; ItemsFiltered[causale] holds the documents of that causale, kept in
    /// step with Items.
    /// </summary>
    public class DocUscitaViewModel : ItemsViewModel<DocumentoUscita>
    {
        public ObservableCollection<DocumentoUscita>[] ItemsFiltered { get; }

        public DocUscitaViewModel ()
        {
            Title = "Documenti";
            SubscribeString = "DocUscita";
            DataStoreName = "UWP_DocUscita";

            ItemsFiltered = Enum.GetValues(typeof(CausaleDocumentoUscita)).Cast<int>()
                .Select(o => new ObservableCollection<DocumentoUscita>()).ToArray();
            Items.CollectionChanged += (s, e) =>
            {
                for (int i = 0; i < ItemsFiltered.Length; i++)
                {
                    ItemsFiltered[i].Clear();
                    foreach (var doc in Items.Where(o => (int)o.Causale == i))
                        ItemsFiltered[i].Add(doc);
                }
            };
        }

        /// <summary>
        /// One more than the highest number of that causale and year.
        /// </summary>
        public int GetNextNumeroDocumento(CausaleDocumentoUscita causale, int anno)
        {
            return Items.Where(o => o.Causale == causale && o.Data.Year == anno).Select(o => o.Numero).DefaultIfEmpty(0).Max() + 1;
        }

        public void SalvaDocumento(DocumentoUscita doc)
        {
            // A stored document is no longer new, and its weighings are registered with it.
            doc.Nuovo = false;
            foreach (var pesata in doc.Pesate)
            {
                pesata.IdDocumento = doc.Id;
                pesata.TipoDocumento = doc.Causale;
                pesata.NumeroDocumento = doc.NumeroDocumento;
                pesata.DataDocumento = doc.Data;
            }
            if (Items.Any(o => o.Id == doc.Id))
                MessagingCenter.Send(doc, "Edit" + SubscribeString);
            else
                MessagingCenter.Send(doc, "Add" + SubscribeString);
        }

        public void EliminaDocumento(DocumentoUscita doc)
        {
            MessagingCenter.Send(doc, "Delete" + SubscribeString);
        }
    }
}
