/*
 * Edits one stock lot and hands the result back through MessagingCenter and the RefreshLotto
 * event. The constructor looks up the lot's product and, if it has variations, fills the variant
 * picker with them. Choosing a supplier subscribes to "SelectFornitore" and then opens the
 * supplier list. The toolbar handler validates the lot and sends "EditLotto", prints it, or sends
 * "DeleteLotto"; both the save and delete paths close the page.
 */
using BrivoTia.Models;
using BrivoTia.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivoTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditStock : ContentPage
    {
        public event EventHandler<Stock> RefreshLotto;
        private Prodotto _prodotto = null;        

        public Stock Stock { get; set; }
        public EditStock(Stock stock)
        {
            
            InitializeComponent();
            Stock = stock;
            // Precedente keeps the Colli value as loaded, before the bound fields can change it.
            Stock.Lotto.Precedente = stock.Lotto.Colli;
            // FirstOrDefault leaves _prodotto null when no product has this code, and the picker
            // then stays empty.
            _prodotto = AppManager.Prodotti.Items.FirstOrDefault(o => o.Codice == stock.CodiceArticolo);
            if (_prodotto != null && _prodotto.Variazioni?.Count > 0)
            {
                variante.ItemsSource = _prodotto.Variazioni;
                // Find returns null when no description matches, so nothing is preselected.
                variante.SelectedItem = _prodotto.Variazioni.Find(o => o.description == Stock.Lotto.Descrizione);                
            }

            // Binding to the page lets the XAML reach Stock, and OnPropertyChanged("Stock")
            // refreshes those bindings.
            this.BindingContext = this;
            Title = "Nuovo";
            this.AddCommonToolbar();
        }
        private void RemoveHandler()
        {
            //Unsubscribe SelectFornitore
            MessagingCenter.Unsubscribe<Lotto>(this, "SelectFornitore");
        }
        async void Fornitore_Clicked(object sender, EventArgs e)
        {
            //Subscribe to SelectFornitore
            MessagingCenter.Subscribe<Fornitore>(this, "SelectFornitore", (select) =>
            {
                //Unsubscribe to SelectFornitore
                MessagingCenter.Unsubscribe<Fornitore>(this, "SelectFornitore");
                // The subscription ends after its first message; if this page has already left the
                // stack, the choice is dropped.
                if (!Navigation.NavigationStack.Contains(this))
                    RemoveHandler();
                else if (select != null)
                {                    
                    Stock.Lotto.IdFornitore = select.Id;
                    OnPropertyChanged("Stock");
                }
            });
            await Navigation.PushAsync(new FornitoriPage(true));
        }

        async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            if (sender == assegna)
            {
                string msg = "";
                // The product is checked before the supplier, so only the first missing field is
                // reported.
                if (String.IsNullOrEmpty(Stock.Lotto.IdArticolo))
                    msg = "Inserire il prodotto";
                else if (String.IsNullOrEmpty(Stock.Lotto.IdFornitore))
                    msg = "Indicare un fornitore";
                if (msg != "")
                {
                    await DisplayAlert("Inserimento dati", msg, "Ok");
                    return;
                }                
                Stock.Lotto.Prezzo = Stock.Lotto.PrezzoConsigliato;

                if (variante.SelectedItem != null) {
                    var variazione = variante.SelectedItem as WooCommerceNET.WooCommerce.v3.Variation;
                    Stock.Lotto.Descrizione = variazione.description;
                    Stock.Lotto.Varieta = "";
                    // Varieta is rebuilt from scratch: each attribute that passes IsVariation adds
                    // its option and a space, so "Red" then "Large" gives "Red Large ".
                    foreach(var att in variazione.attributes)
                        if( AppManager.IsVariation(att.id.Value))
                            Stock.Lotto.Varieta +=att.option + " ";
                }

                // Listeners get "EditLotto" before RefreshLotto handlers run, and the page is
                // popped last.
                MessagingCenter.Send<Lotto>(Stock.Lotto, "EditLotto");
                RefreshLotto?.Invoke(this, Stock);
                await Navigation.PopAsync();
            }
            else if (sender == stampa)
                await DependencyService.Get<IStampa>().Stampa(Stock.Lotto, this.Parent as Page, Stock.Lotto.Colli);
            else
            if (sender == elimina)
            {
                bool ok = await DisplayAlert("Eliminazione", "Eliminare il lotto corrente?", "Elimina", "Annulla");
                if (ok)
                {
                    MessagingCenter.Send<Lotto>(Stock.Lotto, "DeleteLotto");
                    // A null Stock tells RefreshLotto handlers that the lot was deleted, not
                    // edited.
                    RefreshLotto?.Invoke(this, null);
                    await Navigation.PopAsync();
                }
            } 
        }

        private void Button_Clicked_1(object sender, EventArgs e)
        {
            // Passing assegna as the sender makes the handler take its save branch.
            ToolbarItem_Clicked(assegna, null);
        }

        private async void Button_Clicked_2(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
        private async void Button_Clicked(object sender, EventArgs e)
        {
            var lotto = Stock.Lotto;
            // aggiorna Id/LottoCode
            var codice = await AppManager.Lotti.CreaNextId(lotto.DataCreazione.Year);
            lotto.Id = codice.Id;
            lotto.LottoCode = codice.NumCode;
            lotto.BarCode = lotto.Codice;
            Stock.Lotto = lotto;

        }
    }
}
