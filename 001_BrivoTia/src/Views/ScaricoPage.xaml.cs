/*
 * Builds an outgoing "scarico" as a Pesata kept in AppManager.Pesata, which other pages share.
 * Text in barcode_entry is looked up and loaded into Item and Prezzo. Aggiungi_Clicked then turns
 * Item, the piece count in colli_entry and Prezzo into a LottoOrdinato line of the Pesata, and
 * broadcasts AddPesata for the first line of a new scarico and EditPesata afterwards. Existing
 * lines can be reloaded for editing, tracked by the editing id, or removed. Saving builds a
 * DocumentoUscita around the Pesata. The stock and customer pickers answer through one-shot
 * MessagingCenter subscriptions, which CleanUp removes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using BrivoTia.Models;
using BrivoTia.Util;
using Newtonsoft.Json;
using System.Net.Http;
using BrivoTia.Models.Documenti;

namespace BrivoTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScaricoPage : ContentPage, ICleanUp
    {
        /// <summary>
        /// Stock entry loaded for the next line. It is a Duplica copy of a warehouse entry or a
        /// "varie" placeholder, and it is null when the barcode is empty or not found.
        /// </summary>
        public Stock Item { get; set; }

        /// <summary>
        /// Forwards to AppManager.Pesata, so bindings here and other pages work on the same object;
        /// setting it replaces the app-wide one.
        /// </summary>
        public Pesata Pesata
        {
            get => AppManager.Pesata;
            set => AppManager.Pesata = value;
        }

        /// <summary>
        /// Price given to the next line. It is taken from the lot on lookup and reset to zero when
        /// nothing is found or after adding. The setter raises no notification, so callers raise
        /// PropertyChanged themselves.
        /// </summary>
        public decimal Prezzo { get; set; }

        /// <summary>
        /// Raised after every add or edit of a line, with the shared Pesata.
        /// </summary>
        public event EventHandler<Pesata> OnEditPesata;

        /// <summary>
        /// When true, CercaLotto ignores barcode changes.
        /// </summary>
        bool _per_reso = false;
        /// <summary>
        /// Chooses between the AddPesata and EditPesata messages. It starts true for a new scarico
        /// and becomes false after the first line is added.
        /// </summary>
        bool nuovo;
        /// <summary>
        /// When true, the next OnAppearing focuses colli_entry once. It is set again after a stock
        /// is picked, so returning from the search page lands on the count.
        /// </summary>
        bool vaiapeso = true;

        /// <summary>
        /// Id of the LottoOrdinato being edited, or null when adding. Button_Clicked sets it and
        /// Aggiungi_Clicked clears it after saving.
        /// </summary>
        string editing = null;
        /// <summary>
        /// When true, CercaLotto returns before doing anything.
        /// </summary>
        bool flagstop = false;
        public ScaricoPage()
        {
            InitializeComponent();
            // A new issue is created when none is pending in AppManager or the pending one is
            // already registered with a document; a draft left by an earlier visit is resumed.
            if (AppManager.Pesata == null || AppManager.Pesata.IdDocumento != null)
                AppManager.Pesata = new Pesata()
                {
                    Id = Guid.NewGuid().ToString(),
                    Data = DateTime.Now,
                    Causale = CausalePesata.Vendita,
                    Ora = DateTime.Now.TimeOfDay,

                };
            // The XAML binds to the page's own properties, such as Item, Pesata, Prezzo and
            // CausaleNomi.
            this.BindingContext = this;
            this.AddCommonToolbar();
            nuovo = true;
            // The date uses the short date pattern and the time is hours and minutes, e.g. Ora
            // 9:05 gives "09:05".
            Title = string.Format("Scarico del {0:d} {1}", AppManager.Pesata.Data, AppManager.Pesata.Ora.ToString(@"hh\:mm"));
        }

        /// <summary>
        /// Opens an existing Pesata and makes it the app-wide one. With nuovo false, every save
        /// sends EditPesata.
        /// </summary>
        public ScaricoPage(Pesata pes)
        {
            InitializeComponent();
            this.pes = pes;            
            AppManager.Pesata = pes;
            this.BindingContext = this;
            this.AddCommonToolbar();
            nuovo = false;
            Title = string.Format("Scarico del {0:d} {1}", AppManager.Pesata.Data, AppManager.Pesata.Ora.ToString(@"hh\:mm"));
        }

        /// <summary>
        /// Re-raising Pesata and Item refreshes the bindings after pushed pages have changed the
        /// shared Pesata, for instance IdCliente set by the customer picker.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            OnPropertyChanged(nameof(Pesata));
            OnPropertyChanged(nameof(Item));
            if (vaiapeso)
            {
                colli_entry?.Focus();
                vaiapeso = false;
            }
        }

        /// <summary>
        /// Names of the CausalePesata values, each passed through SplitCamelCase, in the order
        /// Enum.GetNames returns them (by underlying value).
        /// </summary>
        public List<string> CausaleNomi
        {
            get
            {
                return Enum.GetNames(typeof(CausalePesata)).Select(b => b.SplitCamelCase()).ToList();
            }
        }

        /// <summary>
        /// Every change triggers a lookup, including the text set in code by the stock picker, by
        /// line editing and by the reset to "" after adding.
        /// </summary>
        private void Barcode_TextChanged(object sender, TextChangedEventArgs e)
        {
            CercaLotto(e.NewTextValue);
        }

        Pesata pes;
        /// <summary>
        /// Resolves the typed text into Item and Prezzo. "varie", in any letter case, gives a
        /// placeholder with PesoResiduo 100 and a lot using the first IVA code. Any other text
        /// gives the first stock with that barcode, duplicated together with its lot. Exceptions
        /// are sent as an "Error" message and not rethrown.
        /// </summary>
        private void CercaLotto(string testo)
        {
            try
            {
                if (flagstop)
                    return;

                if (_per_reso) return;

                if (!string.IsNullOrEmpty(testo))
                {
                    if (testo.ToLower() == "varie")
                    {
                        Item = new Stock()
                        {
                            CodiceArticolo = "varie",
                            Description = "Varie",
                            Id = Guid.NewGuid().ToString(),
                            PesoResiduo = 100,
                        };
                        Item.Lotto = new Lotto()
                        {
                            Id = Guid.NewGuid().ToString(),
                            DescArticolo = "Varie",
                            CodiceArticolo = "varie",
                            CodiceIVA = AppManager.CodiciIVA.Items[0],
                        };

                    }
                    else
                    {
                        Item = AppManager.Magazzino.GetFirstBarcode(testo);
                        if (Item != null)
                        {
                            // Both the stock and its lot are copied; Button_Clicked later writes
                            // packaging fields into Item.Lotto.
                            Item = AppManager.Magazzino.Duplica(Item);
                            Item.Lotto = AppManager.Lotti.Duplica(Item.Lotto);
                            Prezzo = Item.Lotto.Prezzo;
                        }
                        else
                            Prezzo = decimal.Zero;
                    }
                }
                else
                {
                    Item = null;
                    Prezzo = decimal.Zero;
                }

                // Red detail marks a stock whose residual weight is zero or negative. The "varie"
                // placeholder, with 100, stays default.
                if (Item != null && Item.PesoResiduo <= 0)
                    dettaglio2.TextColor = Color.Red;
                else
                    dettaglio2.TextColor = Color.Default;

                OnPropertyChanged(nameof(Item));
                OnPropertyChanged(nameof(Prezzo));

                // The count resets to 1 on every lookup, even when nothing is found.
                // Button_Clicked sets the line's count after setting the barcode, so its value
                // wins.
                colli_entry.Text = "1";

                if (Item != null)
                {
                    // Checks the entry's length, not testo. A found stock with a 10-character
                    // barcode is added at once with count 1, without pressing Aggiungi; "varie" (5
                    // characters) is not.
                    if (barcode_entry.Text.Length == 10)
                        Aggiungi_Clicked(this, null);
                }
            }
            catch (Exception ee)
            {
                MessagingCenter.Send<Exception>(ee, "Error");
            }
        }
        /// <summary>
        /// Only the save toolbar item is handled. The Pesata needs at least one line. The customer
        /// comes from Pesata.IdCliente.
        /// </summary>
        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            if (sender == save)
            {
                string msg = "";
                if (AppManager.Pesata.Lotti.Count == 0)
                    msg = "Inserire almeno un lotto";

                if (msg != "")
                {
                    await DisplayAlert(" Inserimento dati", msg, "Ok");
                    return;
                }

                Cliente select = AppManager.Clienti.Items.FirstOrDefault(o => o.Id == AppManager.Pesata.IdCliente);

                // Cancelling returns neither of the three choices, so the final else just returns.
                var action = await DisplayActionSheet("Creazione documento", "Annulla", null, "Ricevuta", "DDT", "Fattura");
                if (action == "Ricevuta")
                {
                    // Ricevuta falls back to the customer with a fixed code. If that code is also
                    // absent, Cliente stays null.
                    if (select == null)
                        select = AppManager.Clienti.Items.FirstOrDefault(o => o.CodiceCliente=="0001328");

                    // Each document is dated today and numbered with the next number for its type
                    // in the current year.
                    DocumentoUscita doc = new DocumentoUscita()
                    {
                        Id = Guid.NewGuid().ToString(),
                        Causale = CausaleDocumentoUscita.Ricevuta,
                        Data = DateTime.Today,
                        Numero = AppManager.DDTUscita.GetNextNumeroDocumento(CausaleDocumentoUscita.Ricevuta, DateTime.Today.Year),
                        Cliente = select,
                        
                    };
                    doc.Pesate.Add(AppManager.Pesata);

                    // Called only after the Pesata has been added to Pesate.
                    doc.AllineaConPesate();

                    await Navigation.PushAsync(new NewDocUscitaTabbedPage(doc));
                }
                else if (action == "DDT")
                {
                    // DDT and Fattura have no fallback and require a selected customer.
                    if (select == null)
                    {
                        await DisplayAlert("Errore.", "Selezionare un cliente", "Ok");
                        return;
                    }

                    DocumentoUscita doc = new DocumentoUscita()
                    {
                        Id = Guid.NewGuid().ToString(),
                        Causale = CausaleDocumentoUscita.DDT,
                        Data = DateTime.Today,
                        Numero = AppManager.DDTUscita.GetNextNumeroDocumento(CausaleDocumentoUscita.DDT, DateTime.Today.Year),
                        Cliente = select,
                    };
                    doc.Pesate.Add(AppManager.Pesata);

                    doc.AllineaConPesate();

                    await Navigation.PushAsync(new NewDocUscitaTabbedPage(doc));
                }
                else if (action == "Fattura")
                {
                    if (select == null)
                    {
                        await DisplayAlert("Errore.", "Selezionare un cliente", "Ok");
                        return;
                    }

                    DocumentoUscita doc = new DocumentoUscita()
                    {
                        Id = Guid.NewGuid().ToString(),
                        Causale = CausaleDocumentoUscita.Fattura,
                        Data = DateTime.Today,
                        Numero = AppManager.DDTUscita.GetNextNumeroDocumento(CausaleDocumentoUscita.Fattura, DateTime.Today.Year),
                        Cliente = select,
                    };
                    doc.Pesate.Add(AppManager.Pesata);

                    doc.AllineaConPesate();
                    await Navigation.PushAsync(new NewDocUscitaTabbedPage(doc));
                }
                else
                    return;
            }
        }

        /// <summary>
        /// Opens NewLotto on a copy of the selected lot, together with its supplier id.
        /// </summary>
        private async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var item = args.SelectedItem as Lotto;
            if (item == null)
                return;

            
            await Navigation.PushAsync(new NewLotto(AppManager.Lotti.Duplica(item), item.IdFornitore));

        }

        /// <summary>
        /// Saves Item as a new line, or into the line being edited, and then resets the input area
        /// for the next scan.
        /// </summary>
        private async void Aggiungi_Clicked(object sender, EventArgs e)
        {
            // The miscellaneous button replaces Item with a new placeholder, unless it is saving
            // an edited miscellaneous line. It offers 100 pieces, so counts up to 100 pass the
            // availability check.
            if (sender==varie_button && editing == null)
            {
                Item = new Stock()
                {
                    CodiceArticolo = "varie",
                    Description = "Varie",
                    Id = Guid.NewGuid().ToString(),
                    PesoResiduo = 100,
                };
                Item.Lotto = new Lotto()
                {
                    Id = Guid.NewGuid().ToString(),
                    DescArticolo = "Varie",
                    CodiceArticolo = "varie",
                    CodiceIVA = AppManager.CodiciIVA.Items[0],
                    Colli = 100,
                    QuantoDisponibile = 100,
                };
            }

            if (Item == null)
                return;
            string msg = null;

            decimal numero;
            // Dots become commas before parsing with the current culture, so under a comma-decimal
            // culture "2.5" reads as 2.5.
            if (!decimal.TryParse(colli_entry.Text.Replace(".", ","), out numero))
                msg = "Indicare il numero di pezzi!";
            else if (numero==decimal.Zero)
                msg = "Indicare il numero di pezzi!";
            
            // Runs even after a failed parse, when numero is 0, and its message replaces the
            // earlier one. For example, asking for 3 pieces when PezziResidui is 2 shows this
            // message.
            if (numero > Item.PezziResidui)
            {
                msg = "Numero di pezzi disponibili non sufficienti!";
            }

            if (!string.IsNullOrEmpty(msg))
            {
                await DisplayAlert("Errore.", msg, "Ok");
                return;
            }

            bool newlotto = true;
            // With editing null, no line matches unless a line has a null Id, so a new line with a
            // fresh Guid is created. Otherwise the existing line is updated in place.
            LottoOrdinato lt = AppManager.Pesata.Lotti.FirstOrDefault(o => o.Id == editing);
            if (lt == null)
                lt = new LottoOrdinato()
                {
                    Id = Guid.NewGuid().ToString(),
                };
            else
                newlotto = false;

            // The line holds Item.Lotto, which is the duplicated lot or, for an edited "varie"
            // line, the line's own lot. Netto is zeroed on every save.
            lt.Lotto = Item.Lotto;
            lt.NumeroColli = numero;
            lt.Netto = decimal.Zero;
            lt.Prezzo = Prezzo;

            // New lines go to index 0, so the newest line is shown first; edited lines only get
            // Titolo1 cleared.
            if (newlotto)
                AppManager.Pesata.Lotti.Insert(0, lt);
            else
                lt.Titolo1 = "";

            barcode_entry.Focus();
            // Clearing the entry runs CercaLotto with empty text, which nulls Item, zeroes Prezzo
            // and sets the count to "1" before the explicit resets below.
            barcode_entry.Text = "";
            Item = null;

            OnPropertyChanged(nameof(Item));
            OnPropertyChanged(nameof(Pesata));
            OnPropertyChanged("Pesata.Lotti");

            aggiungi_button.Text = "Aggiungi";
            varie_button.Text = "Aggiungi varie";
            aggiungi_button.IsEnabled = true;
            varie_button.IsEnabled = true;
            colli_entry.Text = "1";
            Prezzo = decimal.Zero;
            OnPropertyChanged(nameof(Prezzo));

            editing = null;

            // OnEditPesata fires after both messages.
            if (nuovo)
            {
                MessagingCenter.Send<Pesata>(AppManager.Pesata, "AddPesata");
                nuovo = false;
            }
            else
                MessagingCenter.Send<Pesata>(AppManager.Pesata, "EditPesata");

            OnEditPesata?.Invoke(this, AppManager.Pesata);
        }

        private async void Magazzino_Clicked(object sender, EventArgs e)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                case Device.iOS:
                default:
                    break;
            }

            // The handler unsubscribes first, so only one selection is taken. It ignores stocks
            // picked after this page has left the navigation stack. Setting barcode_entry triggers
            // the lookup, and vaiapeso moves focus to the count on return.
            MessagingCenter.Subscribe<Stock>(this, "SelectStock", (stock) =>
            {
                MessagingCenter.Unsubscribe<Stock>(this, "SelectStock"); // Unsubscribe

                // Process the passed arguments
                if (!Navigation.NavigationStack.Contains(this))
                    return; // This page isn't active, do nothing

                if (stock == null) return;

                barcode_entry.Text = stock.Lotto.BarCode;
                vaiapeso = true;

            });

            // The search list is pre-filtered with the lowercased text already in the barcode
            // entry.
            var testo = barcode_entry.Text.ToLower();
            List<Stock> trovati = AppManager.Magazzino.Filtered(testo);

            await Navigation.PushAsync(new StockSearchPage(trovati, true));
        }

        private async void Fornitore_Clicked(object sender, EventArgs e)
        {
            // Same one-shot pattern as Magazzino_Clicked. The chosen customer's Id goes into the
            // shared Pesata, where ToolbarItem_Clicked reads it and OnAppearing refreshes the
            // binding.
            MessagingCenter.Subscribe<Cliente>(this, "SelectCliente", (select) =>
            {
                MessagingCenter.Unsubscribe<Cliente>(this, "SelectCliente"); // Unsubscribe

                // Process the passed arguments
                if (!Navigation.NavigationStack.Contains(this))
                    return; // This page isn't active, do nothing

                if (select != null)
                    AppManager.Pesata.IdCliente = select.Id;

            });

            await Navigation.PushAsync(new ClientiPage(true));
        }

        /// <summary>
        /// The row button's BindingContext is the line itself. Removal sends neither message and
        /// does not raise OnEditPesata.
        /// </summary>
        private async void Cancella_Clicked(object sender, EventArgs e)
        {
            Button button = sender as Button;
            LottoOrdinato riga = button.BindingContext as LottoOrdinato;
            if (riga == null) return;

            bool conferma = await DisplayAlert("Rimozione", "Rimuovere l'oggetto selezionato?", "Rimuovi", "Annulla");
            if (conferma)
                AppManager.Pesata.Lotti.Remove(riga);
        }

        /// <summary>
        /// Loads a line back into the input area for editing. editing is set before the barcode, so
        /// the lookup started by the text change already runs in editing mode.
        /// </summary>
        private void Button_Clicked(object sender, EventArgs e)
        {
            Button button = sender as Button;
            LottoOrdinato riga = button.BindingContext as LottoOrdinato;
            if (riga == null)
                return;

            editing = riga.Id;

            barcode_entry.Text = riga.Lotto.BarCode;

            // For "varie" lines only varie_button stays usable, and Item.Lotto is the line's own
            // lot, so saving writes into that same lot object.
            if (riga.Lotto.CodiceArticolo == "varie")
            {
                varie_button.Text = "Modifica";
                aggiungi_button.IsEnabled = false;
                Item = new Stock()
                {
                    CodiceArticolo = "varie",
                    Description = "Varie",
                    Id = Guid.NewGuid().ToString(),
                    PesoResiduo = 100,
                };
                Item.Lotto = riga.Lotto;

                // The count is shown with no decimals.
                colli_entry.Text = string.Format("{0:n0}", riga.NumeroColli);

                Prezzo = riga.Prezzo;
                OnPropertyChanged(nameof(Prezzo));
            }
            else
            {
                aggiungi_button.Text = "Modifica";
                varie_button.IsEnabled = false;

                // The current Item is kept if one is already loaded, and is looked up by the
                // line's barcode only when empty. Setting barcode_entry.Text above has usually
                // refreshed Item already through the lookup. A stock looked up here is
                // duplicated, as the lookup does, so the shared lot is not changed below.
                if (Item == null)
                {
                    var stock = AppManager.Magazzino.GetAllBarcode(riga.Lotto.BarCode);
                    if (stock == null)
                        return;

                    Item = AppManager.Magazzino.Duplica(stock);
                    Item.Lotto = AppManager.Lotti.Duplica(Item.Lotto);
                }

                colli_entry.Text = string.Format("{0:n0}", riga.NumeroColli);


                // Copies packaging and tare from the line, so saving keeps the line's packaging
                // rather than the stock's.
                Item.Lotto.IdImballo = riga.Lotto.IdImballo;
                Item.Lotto.CodiceImballo = riga.Lotto.CodiceImballo;
                Item.Lotto.DescrizioneImballo = riga.Lotto.DescrizioneImballo;
                Item.Lotto.Tara = riga.Lotto.Tara;
                Prezzo = riga.Prezzo;
            }
        }

        /// <summary>
        /// The same IdCliente is shown as a supplier for ResoAlFornitore and as a customer for any
        /// other causale, by swapping the converter.
        /// </summary>
        private void Picker_Change(object sender, EventArgs e)
        {
            if (AppManager.Pesata.Causale == CausalePesata.ResoAlFornitore)
            {

                forniname.SetBinding(Label.TextProperty, "Pesata.IdCliente", converter: new Converters.FornitoreConverter());
            }
            else
                forniname.SetBinding(Label.TextProperty, "Pesata.IdCliente", converter: new Converters.ClienteConverter());

        }

        private async void barcode_entry_OnReturnPressed(object sender, EventArgs e)
        {
            // Return in the barcode entry moves focus to the piece count.
            colli_entry.Focus();
        }

        private void entry_fornitore_OnReturnPressed(object sender, EventArgs e)
        {
            // Only raises PropertyChanged for "IsPrivato".
            OnPropertyChanged("IsPrivato");
        }

        private void entry_imballo_OnReturnPressed(object sender, EventArgs e)
        {
            // Return in the packaging entry moves focus to the price.
            prezzo_entry.Focus();
        }

        /// <summary>
        /// Removes any pending picker subscription, so a selection made after the page is dismissed
        /// does not reach it; it can be called whether or not a picker was opened.
        /// </summary>
        public void CleanUp()
        {
            MessagingCenter.Unsubscribe<Stock>(this, "SelectStock");
            MessagingCenter.Unsubscribe<Cliente>(this, "SelectCliente");

        }
    }
}
