/*
 * Records stock movements for a lot scanned by its code and prints its label. Typing a
 * 10-character code looks the lot up and copies it into Stock. The assegna toolbar item, or the
 * button that forwards to it, checks the inputs and sends a Pesata with causale ResoAlFornitore to
 * AppManager.Magazzino. The stampa item prints the current Stock.
 */
using System;
using Xamarin.Forms;
using System.Web;
using Newtonsoft.Json;

using Xamarin.Essentials;
using BrivoTia.Services;
using BrivoTia.Models;
using Xamarin.Forms.Xaml;

namespace BrivoTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResoPage : ContentPage
    {
        public event EventHandler<BrivoTia.Models.Stock> RefreshLotto;
        public BrivoTia.Models.Lotto Stock { get; set; }

        public ResoPage()
        {
            InitializeComponent();
            // Binding to the page itself lets XAML read Stock; OnPropertyChanged("Stock") below
            // refreshes it.
            this.BindingContext = this;
            this.Title = "Nuovo";
            this.AddCommonToolbar();
        }

        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            if (sender==this.assegna)
            {
                int quan = 0;
                int eco = 0;
                // A failed parse leaves 0, so a blank or non-numeric quantity fails the check
                // below; a zero colli count is accepted.
                int.TryParse(quantita.Text, out quan);
                int.TryParse(ecom.Text, out eco);
                string msg = "";
                // Only the first failing check sets msg, so one message is shown at a time.
                if (Stock == null || String.IsNullOrEmpty(Stock.IdArticolo))
                    msg = "Inserire il prodotto";
                else if (String.IsNullOrEmpty(Stock.IdFornitore))
                    msg = "Indicare un fornitore";
                else if (quan == 0)
                    msg = "Indicare la quantità";
                if (msg != "")
                {
                    await DisplayAlert("Inserimento dati", msg, "Ok");
                    return;
                }
                // Each press makes a new Guid, so saving twice records two separate movements.
                Pesata ritiro = new Models.Pesata()
                {
                    Id = Guid.NewGuid().ToString(),
                    Causale = CausalePesata.ResoAlFornitore,
                    Data = datareso.Date
                };
                ritiro.Lotti.Add(new LottoOrdinato()
                {
                    Lotto = Stock,
                    Netto = quan,
                    NumeroColli = eco
                });
                AppManager.Magazzino.AggiornaMagazzino(ritiro);
                codice.Text = "";
            }
            else if (sender==stampa && Stock != null)
            {
                await DependencyService.Get<IStampa>().Stampa(Stock, this.Parent as Page,Stock.Colli);
            }
        }

        private void Button_Clicked_1(object sender, EventArgs e)
        {
            // Passing assegna as sender selects the save branch; the async handler is not awaited
            // here.
            ToolbarItem_Clicked(assegna,null);
        }

        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A lookup runs only at exactly 10 characters; an unknown code keeps the previous
            // Stock.
            if (codice.Text.Length == 10)
            {
                Lotto lotto = AppManager.Lotti.GetBarcode(codice.Text);
                if (lotto != null)
                {
                    Stock = Serializzatore<Lotto>.BinaryClone(lotto);
                }
            }
            else
            {
                // Any other length clears the lot and both inputs.
                Stock = null;
                quantita.Text = "";
                ecom.Text = "";
            }
            this.OnPropertyChanged("Stock");
        }
    }
}
