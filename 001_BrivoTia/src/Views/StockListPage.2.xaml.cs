using BrivoTia.Models;
using BrivoTia.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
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
            //aggiunta voce di memnu
            aggiorna = new ToolbarItem
            {
                IconImageSource = ImageSource.FromFile("refresh_w.png"),
            };
            aggiorna.Clicked += Aggiorna_Clicked;
            this.ToolbarItems.Add(aggiorna);

            GiacenzaListView.ItemTemplate = new DataTemplate(() =>
            {
                Grid grid = new Grid
                {
                    Padding = new Thickness(4),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(80) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength (1, GridUnitType.Auto) }
                    },
                };

                grid.Children.Add(new Label { Text = new Binding("Varieta") }, 0, 0);
                // The format shows whole numbers, hides negatives as empty and shows zero as empty
                // text.
                grid.Children.Add(new Label { Text = new Binding("Quanto", stringFormat: "{0:0;;#}") }, 1, 0);
                grid.Children.Add(new Label { Text = new Binding("Prezzo", stringFormat: "{0:c}") , HorizontalTextAlignment = TextAlignment.Start }, 2, 0);
                grid.Children.Add(new Label { Text = new Binding("Colli", stringFormat: "{0:0;;#}") }, 3, 0);
                grid.Children.Add(new Label { Text = new Binding("PrezzoConsigliato", stringFormat: "{0:c}"), HorizontalTextAlignment = TextAlignment.Start }, 4, 0);


                return new ViewCell
                {
                    View = new StackLayout
                    {
                        Children = {
                        grid
                    }
                    }
                };
            });
        }

        private async void Aggiorna_Clicked(object sender, EventArgs e)
        {
            aggiornaDati();
        }

        void aggiornaDati()
        {
            // Nothing is refreshed unless both credentials are stored in the application
            // properties.
            if (Application.Current.Properties.ContainsKey("username") && Application.Current.Properties.ContainsKey("password"))
            {
                var username = (string)Application.Current.Properties["username"];
                var password = (string)Application.Current.Properties["password"];

                //aggiorno la giacenza
                List<Giacenza> giacenze = SQLiteDB.GetGiacenze(username);
                foreach (var item in giacenze)
                {
                    // The product code is the first space-separated token of Varieta; an empty
                    // Varieta yields an empty code, which is looked up as given.
                    var prodotto = Bravero.Instance.Prodotti.FirstOrDefault(o => o.Codice.Equals(item.Varieta.Split(' ')[0]));
                    if (prodotto != null)
                    {
                        BrivoTia.Util.GruppoLotti prodottoLotti = Bravero.Instance.GruppiLotti.FirstOrDefault(o => o.CodiceArticolo == prodotto.Codice);

                        // Quanto is converted from packages to weight by KgCollo; a zero or
                        // negative KgCollo leaves it unchanged, e.g. 3 packages at 12 kg become
                        // 36.
                        item.Quanto *= prodotto.KgCollo > 0 ? prodotto.KgCollo : 1;
                        // Without a lot group the suggested price falls back to 0, which the grid
                        // shows as a zero currency amount.
                        item.PrezzoConsigliato = prodottoLotti == null ? 0 : prodottoLotti.Prezzo;
                        //estraggo promo
                        var promo = prodottoLotti?.ListinoCliente?.PromoAttive?.OrderBy(o => o.Prezzo)?.FirstOrDefault();
                        if (promo != null)
                        {
                            item.PrezzoConsigliato = promo.CalcolaPrezzoProdotto(prodotto);
                        }
                    }
                }
                // Assigned after the loop, so the list shows the already adjusted quantities and
                // prices.
                GiacenzaListView.ItemsSource = giacenze;

                //carico la lista dei movimenti
                CarichiListView.ItemsSource = SQLiteDB.GetStockMovimenti(username).Where(o => o.Movimento == "A").ToList();
                ScarichiListView.ItemsSource = SQLiteDB.GetStockMovimenti(username).Where(o => o.Movimento == "S").ToList();

                //prezzi di riferimento delle referenze
                Task.Run(async () =>
                {
                    // The loading indicator touches the UI, so it is marshalled to the main thread
                    // from the background task.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        this.loading(true, "Ricerca prezzi in corso...");
                    });
                    // Reference prices are loaded after the grid has been filled, so they do not
                    // affect the values just shown.
                    await Lotti.GetLotti(Bravero.Instance.GruppiLotti, CancellationToken.None);
                    Device.BeginInvokeOnMainThread(() =>
                    {

                        this.loading(false);
                    });
                });
            }
        }
    }

}
