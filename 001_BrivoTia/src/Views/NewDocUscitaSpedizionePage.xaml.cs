/*
 * A Xamarin.Forms page edits the shipping details of an outgoing document. It works either on a
 * new DDT that it numbers itself, or on an existing document whose empty shipping fields it fills
 * from the ordered lots. The page is its own binding context, so the XAML binds to Item and to the
 * computed IsVettore, IsSpedibile and CausaleNomi, and the handlers raise property changes by name
 * to refresh them. Saving and printing both need a customer, re-pair weighings with ordered lots,
 * then store the document through AppManager.DDTUscita. Address and carrier choices come back from
 * pushed picker pages over MessagingCenter, and CleanUp drops any subscription still waiting.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrivoTia.Services;
using BrivoTia.Models;
using BrivoTia.Models.Documenti;

namespace BrivoTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewDocUscitaSpedizionePage : ContentPage, ICleanUp
    {
        public DocumentoUscita Item { get; set; }

        public NewDocUscitaSpedizionePage()
        {
            InitializeComponent();

            Item = new DocumentoUscita() { Id = Guid.NewGuid().ToString(), Data = DateTime.Now, Causale = CausaleDocumentoUscita.DDT, Nuovo = true, DataCreazione = DateTime.Now };
            // The number depends on the causale and on the year of Data, so it can only be asked
            // for once Item has been built with both.
            Item.Numero = AppManager.DDTUscita.GetNextNumeroDocumento(Item.Causale, Item.Data.Year);
            BindingContext = this;

            this.AddCommonToolbar();

            Title = "Spedizione";
        }

        public NewDocUscitaSpedizionePage(DocumentoUscita doc)
        {
            InitializeComponent();

            Item = doc;
            // Only unset values get defaults: Nessuno becomes Cedente, and a zero package count or
            // weight becomes the sum over LottiOrdinati. For example, lots with 3 and 2 packages
            // give NumeroColli 5, while a non-zero value entered earlier is kept.
            if (Item.DatiSpedizione.Trasporto == Trasporto.Nessuno)
                Item.DatiSpedizione.Trasporto = Trasporto.Cedente;
            if(Item.DatiSpedizione.NumeroColli == 0)
                Item.DatiSpedizione.NumeroColli = Item.LottiOrdinati.Sum(o => o.NumeroColli);
            if(Item.DatiSpedizione.PesoLordo == 0)
                Item.DatiSpedizione.PesoLordo = Item.LottiOrdinati.Sum(o => o.Lordo);
            if(Item.DatiSpedizione.PesoNetto == 0)
                Item.DatiSpedizione.PesoNetto = Item.LottiOrdinati.Sum(o => o.Netto);
            
            BindingContext = this;

            this.AddCommonToolbar();

            Title = "Spedizione";
        }

        public bool IsVettore => Item.DatiSpedizione.Trasporto == Trasporto.Vettore;
        /// <summary>
        /// This compares the enum's underlying value with zero, so it is true for any Trasporto
        /// whose numeric value is above zero.
        /// </summary>
        public bool IsSpedibile => Item.DatiSpedizione.Trasporto > 0;
        /// <summary>
        /// The Trasporto names are split with SplitCamelCase, in the order Enum.GetNames returns
        /// them.
        /// </summary>
        public System.Collections.Generic.List<string> CausaleNomi => System.Enum.GetNames(typeof(Trasporto)).Select(b => b.SplitCamelCase()).ToList();
        /// <summary>
        /// Each weighing entry is swapped for the ordered-lot instance with the same Lotto Id and
        /// the same Netto. Each match is removed from the working copy, so every ordered lot is
        /// used at most once: two entries for the same lot and weight pair with two different
        /// ordered entries. FatturaDifferita documents are left as they are.
        /// </summary>
        private void PreparaPesate()
        {
            if (Item.Causale == CausaleDocumentoUscita.FatturaDifferita) return;

            var lotti = Item.LottiOrdinati.ToList();
            foreach (var pesata in Item.Pesate)
            {
                // This loops over a copy, because the body removes from and adds to pesata.Lotti.
                foreach(var lotto in pesata.Lotti.ToList())
                {
                    //if lotto is splitted, re-set own lotto
                    var match = lotti.FirstOrDefault(o => o.Lotto.Id == lotto.Lotto.Id && o.Netto == lotto.Netto);
                    if (match != null)
                    {
                        lotti.Remove(match);
                        pesata.Lotti.Remove(lotto);
                        pesata.Lotti.Add(match);
                    }
                }
            }
        }
        async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            ToolbarItem tb = sender as ToolbarItem;
            // The toolbar button is identified by its Text, so "Salva" and "Stampa" must match the
            // toolbar labels exactly.
            if (tb.Text == "Salva")
            {
                string msg = "";
                if (Item.Cliente == null) msg = "Inserire il cliente";
                if (msg != "")
                {
                    await DisplayAlert(" Inserimento dati", msg, "Ok");
                    return;
                }
                PreparaPesate();
                AppManager.DDTUscita.SalvaDocumento(Item);
                await Navigation.PopAsync();
            }
            else if (tb.Text == "Stampa")
            {
                string msg = "";
                if (Item.Cliente == null) msg = "Inserire il cliente";
                if (msg != "")
                {
                    await DisplayAlert(" Inserimento dati", msg, "Ok");
                    return;
                }
                // The document is saved before printing, so a print always reflects stored data.
                PreparaPesate();
                AppManager.DDTUscita.SalvaDocumento(Item);
                
                // The customer's first contact, or null when there is none, is passed with the
                // Parent page to the platform print service.
                Contatto cnt = null;
                if (Item.Cliente.Contatti.Count > 0)
                    cnt = Item.Cliente.Contatti[0];

                await DependencyService.Get<IStampa>().Stampa(Item, cnt, Parent as Page );
            }
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            if (Item.Cliente == null)
            {
                await DisplayAlert(" Inserimento dati", "Inserire il cliente", "Ok");
                return;
            }

            // The handler unsubscribes itself first, so one selection is applied only once. It
            // ignores the message if the page, or the Parent page that holds it as a tab, has
            // already left the navigation stack (a tab wrapped in its own navigation page is in
            // that page's stack).
            MessagingCenter.Subscribe<IndirizzoSpedizione>(this, "SelectIndirizzo",
            (select) =>
            {
                MessagingCenter.Unsubscribe<IndirizzoSpedizione>(this, "SelectIndirizzo");
                if (!Navigation.NavigationStack.Contains(Parent) && !Navigation.NavigationStack.Contains(this))
                    return;
                if (select != null)
                    Item.DatiSpedizione.Spedizione = select;

                OnPropertyChanged("Item");
            }, null);
            
            // The customer is reloaded by Id through AppManager.Clienti rather than taken from
            // Item.
            await Navigation.PushAsync(new IndirizziPage(AppManager.Clienti.GetItem(Item.Cliente.Id), true));
        }
        async void Button_Clicked_1(object sender, EventArgs e)
        {
            // This follows the same one-shot subscribe pattern as the address selection, but no
            // customer is needed to pick a carrier.
            MessagingCenter.Subscribe<Vettore>(this, "SelectVettore",
            (select) =>
            {
                MessagingCenter.Unsubscribe<Vettore>(this, "SelectVettore");
                if (!Navigation.NavigationStack.Contains(Parent) && !Navigation.NavigationStack.Contains(this))
                    return;
                if (select != null)
                    Item.DatiSpedizione.Vettore = select;

                OnPropertyChanged("Item");
            }, null);

            await Navigation.PushAsync(new VettoriPage(true));
        }


        private void Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Both flags come from Trasporto, so a new picker selection must refresh them.
            OnPropertyChanged("IsSpedibile");
            OnPropertyChanged("IsVettore");
        }
        /// <summary>
        /// Removes subscriptions left behind when a picker page was closed without sending a
        /// selection.
        /// </summary>
        public void CleanUp()
        {
            MessagingCenter.Unsubscribe<IndirizzoSpedizione>(this, "SelectIndirizzo");
            MessagingCenter.Unsubscribe<Vettore>(this, "SelectVettore");
        }
    }
}
