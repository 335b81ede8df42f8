/*
 * Builds a Lotto on a Xamarin.Forms page, either a new one or an existing one passed in for
 * editing. The user picks a product by typing a code or choosing from a list, can pick a variant
 * and a supplier, and the page shows stock totals from AppManager.Magazzino. Picks made on other
 * pages arrive through MessagingCenter handlers. Each handler removes every subscription once this
 * page is off the navigation stack. Assigning validates the lot, sends it as "AddLotto", raises
 * RefreshLotto, then continues on a clone with a fresh id, so the same product can be registered
 * again at once.
 */
using BrivoTia.Models;
using BrivoTia.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BrivoTia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NewLotto : ContentPage, ICleanUp
	{
        string _idfornitore;

        public Lotto Item { get; set; }
		/// <summary>
		/// Raised after each successful assignment with the lot just sent, before Item is replaced
		/// by its clone.
		/// </summary>
		public event EventHandler<Lotto> RefreshLotto;


        public NewLotto() : this((string)null)
        {
        }

        /// <summary>
        /// The Guid set here is then replaced by Button_Clicked, which is not awaited, so Id,
        /// LottoCode and BarCode may arrive after the constructor returns.
        /// </summary>
        public NewLotto(string idfornitore = null)
		{
			InitializeComponent();
			Item = new Lotto { Id = Guid.NewGuid().ToString(), DataCreazione = DateTime.Now}	 ;
            Button_Clicked(null,null);
            BindingContext = this;
            Title = "Nuovo";
            this.AddCommonToolbar();
			AddHandler();
            new_code.IsEnabled = Item.NumCode == 0;
            _idfornitore = idfornitore;
		}

        /// <summary>
        /// Editing keeps the given lot and its id; no new id is requested.
        /// </summary>
        public NewLotto(Lotto lotto, string idfornitore = null)
        {
            InitializeComponent();
            Item = lotto;
            BindingContext = this;
            Title = "Modifica";
            this.AddCommonToolbar();
            AddHandler();
            new_code.IsEnabled = Item.NumCode == 0;
            _idfornitore = idfornitore;
        }


        void AddHandler()
        {
            // A null product is ignored, so the current selection stays.
            MessagingCenter.Subscribe<Prodotto>(this, "SelectProdotto", (select) => {
                if (!Navigation.NavigationStack.Contains(this))
                {
                    RemoveHandler();
                    return;
                }
                if (select != null)
                    SetProdotto(select, null);
            });
            // BarCode is filled only when empty, while NumCode is always taken; new_code stays
            // enabled only while NumCode is 0.
            MessagingCenter.Subscribe<Lotto>(this, "PostAddLotto", (select) =>
            {
                if (!Navigation.NavigationStack.Contains(this))
                {
                    RemoveHandler();
                    return;
                }
                if (select!=null)
                {
                    if (string.IsNullOrEmpty(Item.BarCode))
                        Item.BarCode = select.Codice;
                    Item.NumCode = select.NumCode;
                    new_code.IsEnabled = Item.NumCode == 0;
                }
            });
        }
        string _mag = "";

        public string InMagazzino { get => _mag; set { _mag = value; OnPropertyChanged("InMagazzino"); } }

        /// <summary>
        /// A null product resets Item to a fresh lot with only a new Guid, and clears the variants
        /// and stock text. Otherwise product fields are copied into the current Item.
        /// </summary>
        void SetProdotto(Prodotto select, string codice)
        {
            if (select == null)
            {
                InMagazzino = "";
                Item = new Lotto { Id = Guid.NewGuid().ToString(), DataCreazione = DateTime.Now };
                variante.ItemsSource = null;

            }
            else
            {
                Item.CodiceArticolo = select.Codice;
              
                Item.DescArticolo = select.Nome;
                Item.IdArticolo = select.Id;
                Item.CodiceIVA = select.CodiceIVA;
                Item.PrezzoConsigliato = select.PrezzoNegozio;
                if (select.WooProduct.type == "variable")
                {
                    variante.ItemsSource = (System.Collections.IList)select.Variazioni;
                    // The sku must equal codice exactly, whereas the text lookup accepts a
                    // contained match. Typing "ab1" finds a product whose sku is "AB12", but here
                    // no variant matches, so the first variant is selected.
                    var variazione = select.Variazioni?.FirstOrDefault(o => o.sku == codice);

                    if (variazione != null)
                    {
                        variante.SelectedItem = variazione;
                    }
                    else if (select.Variazioni?.Count > 0)
                    {
                        variante.SelectedItem = select.Variazioni[0];
                    }
                }
                else
                {
                    variante.ItemsSource = (System.Collections.IList)select.Variazioni;
                    var giacenze = AppManager.Magazzino.Items.Where(o => o.CodiceArticolo == select.Codice);
                    // Totals cover every stock entry with this article code; entries with
                    // PesoResiduo 3 and 5 show 8. The n0 format drops decimals.
                    InMagazzino = $"Disponibilità in negozio: {giacenze.Sum(o => o.PesoResiduo):n0}\r\n\r\nDisponibili per e-commerce: {giacenze.Sum(o => o.PezziResidui):n0}";

                }
                entry_articolo.TextColor = Color.Green;
            }
            // Raised in both branches so that bindings re-read Item, which the null branch
            // replaces entirely.
            OnPropertyChanged("Item");
        }

        void RemoveHandler()
        {
            MessagingCenter.Unsubscribe<Prodotto>(this, "SelectProdotto");
            MessagingCenter.Unsubscribe<Lotto>(this, "PostAddLotto");
            // Also drops a supplier pick that was started but never answered.
            MessagingCenter.Unsubscribe<Fornitore>(this, "SelectFornitore");
        }

        async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            if (sender == assegna )
            {



                string msg = "";
                // Product is checked before supplier, and only the first missing field is
                // reported.
                if (string.IsNullOrEmpty(Item.IdArticolo))
                    msg = "Inserire il prodotto";
                else if (string.IsNullOrEmpty(Item.IdFornitore))
                    msg = "Indicare un fornitore";
                if (!string.IsNullOrEmpty(msg))
                {
                    await DisplayAlert("Inserimento dati", msg, "Ok");
                    return;
                }

                // On each assignment the price is reset to the suggested price.
                Item.Prezzo = Item.PrezzoConsigliato;
                if (variante.SelectedItem != null)
                {
                    var variazione = (variante.SelectedItem as WooCommerceNET.WooCommerce.v3.Variation);
                    Item.Descrizione = variazione.description;
                    Item.Varieta = "";
                    // Varieta is rebuilt from the options of attributes that
                    // AppManager.IsVariation accepts, each followed by a space, for example "Rosso
                    // L ".
                    foreach (var attri in variazione.attributes)
                    {
                        if (AppManager.IsVariation(attri.id.Value))
                            Item.Varieta += attri.option + " ";
                    }
                }

               
                // The original instance is sent and raised before cloning, so receivers hold the
                // assigned lot while the page continues on a copy.
                MessagingCenter.Send<Lotto>(Item, "AddLotto");
                RefreshLotto?.Invoke(this, Item);
                // The copy keeps product, supplier and price, but gets zero quantities and a new
                // id and code for the same year.
                Item = Serializzatore<Lotto>.BinaryClone(Item);
                Item.Colli = 0;
                Item.QuantoDisponibile = 0;

                var id = await AppManager.Lotti.CreaNextId(Item.DataCreazione.Year);
                Item.Id = id.Id;
                Item.LottoCode = id.NumCode;
                Item.BarCode = Item.Codice;


                OnPropertyChanged("Item");
                // After a one-second pause, the stock text is recomputed for the selected variant
                // or for the whole article.
                await System.Threading.Tasks.Task.Delay(1000);

                if (variante.SelectedItem != null)
                {
                    // The null arguments are harmless because the handler only reads variante.
                    Picker_SelectedIndexChanged(null, null);
                }
                else
                {
                    var giacenze = AppManager.Magazzino.Items.Where(o => o.CodiceArticolo == Item.CodiceArticolo);
                    InMagazzino = $"Disponibilità in negozio: {giacenze.Sum(o => o.PesoResiduo):n0}\r\n\r\nDisponibili per e-commerce: {giacenze.Sum(o => o.PezziResidui):n0}";
                }
                OnPropertyChanged("InMagazzino");


            }
            else if (sender == stampa)
            {


                var stampa = DependencyService.Get<IStampa>();
                // Item.Colli is passed along with the lot.
                await stampa.Stampa(Item, Parent as Page, Item.Colli);

            }
        }


        async void Articolo_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ProdottiPage(true));
        }


        /// <summary>
        /// Requests the next id for the lot's creation year. The constructor also calls this
        /// method.
        /// </summary>
        async void Button_Clicked(object sender, EventArgs e)
        {
            var id = await AppManager.Lotti.CreaNextId(Item.DataCreazione.Year);
            Item.Id = id.Id;
            Item.LottoCode = id.NumCode;
            Item.BarCode = Item.Codice;
        }

        private void Button_Clicked_1(object sender, EventArgs e)
        {
            // Passing assegna as the sender runs the assignment branch of the toolbar handler.
            ToolbarItem_Clicked(assegna, null);
        }

        private void Button_Clicked_2(object sender, EventArgs e)
        {
            entry_articolo.Text = "";
        }

        private void entry_articolo_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Null text counts as empty. Empty text clears the product, and any other text is
            // matched in upper case.
            var testo = e.NewTextValue ?? "";
            var codice = testo.ToUpper();
            if (codice.Length > 0)
            {
                // Matches on an exact code or barcode, or on any variant sku that contains the
                // typed code. The first such product wins, and if none matches SetProdotto
                // receives null and resets the lot.
                var item = AppManager.Prodotti.Items.FirstOrDefault(o => o.Codice == codice
                || o.Barcode == codice || (o.Variazioni?.FirstOrDefault(a => (a.sku ?? "").ToUpper().Contains(codice)) != null));
                SetProdotto(item, codice);
            }
            else
            {
                SetProdotto(null, testo);
            }

        }

        public void CleanUp()
        {
            RemoveHandler();
        }

        private void Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            var variazione = variante.SelectedItem as WooCommerceNET.WooCommerce.v3.Variation;
            if (variazione == null)
                return;
            // Only entries for this article whose lot description equals the variant description
            // after Strip are summed.
            var giacenze = AppManager.Magazzino.Items.Where(o => o.CodiceArticolo == Item.CodiceArticolo && o.Lotto.Descrizione.Strip() == variazione.description.Strip());
            InMagazzino = $"Disponibilità in negozio: {giacenze.Sum(o => o.PesoResiduo):n0}\r\n\r\nDisponibili per e-commerce: {giacenze.Sum(o => o.PezziResidui):n0}";
        }

        private async void Fornitore_Clicked(object sender, EventArgs e)
        {
            // A one-shot subscription that removes itself on its first message. It is registered
            // before the list is pushed, so the reply cannot arrive before anyone listens.
            MessagingCenter.Subscribe<Fornitore>(this, "SelectFornitore", (select) => {
                MessagingCenter.Unsubscribe<Fornitore>(this, "SelectFornitore");
                if (!Navigation.NavigationStack.Contains(this))
                {
                    RemoveHandler();
                    return;
                }
                if (select != null)
                {
                    // Only the supplier id is copied into the lot.
                    Item.IdFornitore = select.Id;
                
                    OnPropertyChanged("Item");
                }
            });
            await Navigation.PushAsync(new FornitoriPage(true));
        }
    }
}
