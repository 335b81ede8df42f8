/*
 * Shows the stock of one article group. The grouped constructor sets up the list templates, binds
 * the page to itself and calls Aggiorna, which reads the shared AppManager stores into four
 * properties and raises change notifications so the bindings refresh; the refresh button reruns
 * it. Tapping a load opens it for editing, and tapping an unload opens its outbound document.
 */
using System.Collections.Generic;
using System.Linq;
using BrivoTia.Models;
using BrivoTia.Util;
using BrivoTia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivoTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StockListPage : ContentPage
    {
        public StockListPage()
        {
            InitializeComponent();
        }

        readonly GruppoLotti _gruppo;

        /// <summary>
        /// One article's stock: what is left of each variation, its loads and its unloads.
        /// </summary>
        public StockListPage(GruppoLotti gruppo) : this()
        {
            // The : this() chain has already run InitializeComponent, so the list views set up
            // below exist.
            _gruppo = gruppo;
            Title = gruppo.Titolo1;
            LoadGiacenzaTemplate();
            CarichiListView.ItemTemplate = new DataTemplate(CreateStockRowCell);
            ScarichiListView.ItemTemplate = LoadScarichiTemplate();
            BindingContext = this;
            Aggiorna();
        }

        public List<Lotto> Giacenza { get; private set; }
        public List<Stock> Items { get; private set; }
        public List<Scarico> Scarichi { get; private set; }
        public string Immagine { get; private set; }

        void Aggiorna()
        {
            // When no product matches, prodotto is null: CalcolaGiacenza still receives it, and
            // the ?. chain below leaves Immagine null.
            var prodotto = AppManager.Prodotti.Items.FirstOrDefault(o => o.Codice == _gruppo.CodiceArticolo);
            Giacenza = AppManager.Magazzino.CalcolaGiacenza(prodotto);
            Items = AppManager.Magazzino.Items.Where(o => o.CodiceArticolo == _gruppo.CodiceArticolo).ToList();
            // Merges the unloads of every stock row into one list, newest first.
            Scarichi = Items.SelectMany(o => o.Scarichi).OrderByDescending(o => o.Data).ToList();
            Immagine = prodotto?.WooProduct?.images?.FirstOrDefault()?.src;
            // The setters raise nothing themselves, so these calls are what make the bindings read
            // the new lists.
            OnPropertyChanged(nameof(Giacenza));
            OnPropertyChanged(nameof(Items));
            OnPropertyChanged(nameof(Scarichi));
            OnPropertyChanged(nameof(Immagine));
        }

        void aggiorna_Clicked(object sender, System.EventArgs e)
        {
            Aggiorna();
        }

        async void CarichiListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (!(e.SelectedItem is Stock stock))
                return;
            // Clearing the selection lets the same row be tapped again; the ItemSelected event it
            // fires carries null and is dropped by the type check above.
            CarichiListView.SelectedItem = null;
            await Navigation.PushAsync(new EditStock(stock));
        }

        async void ScarichiListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (!(e.SelectedItem is Scarico scarico))
                return;
            ScarichiListView.SelectedItem = null;
            var doc = AppManager.DDTUscita.GetItem(scarico.IdDocumento);
            // If no document has that id, the tap does nothing.
            if (doc != null)
                await Navigation.PushAsync(new NewDocUscitaTabbedPage(doc));
        }
    }
}
