/*
 * Shows warehouse stock as lot groups and recomputes their cost, value and margin totals for
 * binding. Items and history records from the view model are merged, narrowed by the search text
 * or by a supplier chosen through the supplier entry, grouped, then sorted by one of two switches.
 * Search and date edits go through a 500 ms timer that runs Filter back on the main thread.
 * Handlers that change controls share the nomore flag so their own change events don't run again,
 * and CleanUp removes the message subscriptions and the timer.
 */
using System;
using System.Timers;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrivoTia.Models;
using BrivoTia.ViewModels;
using BrivoTia.Services;
using System.Text;

namespace BrivoTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MagazzinoPage : ContentPage, ICleanUp
    {
        public MagazzinoViewModel viewModel { get; set; }

        /// <summary>
        /// Debounce timer: each search change restarts it, so Filter runs once, 500 ms after the
        /// last keystroke.
        /// </summary>
        System.Timers.Timer _th = new System.Timers.Timer();
        
        public MagazzinoPage()
        {
            InitializeComponent();

            _th.Interval = 500;
            // Elapsed fires on a pool thread, so the timer is stopped to make it one-shot and
            // Filter is sent to the main thread because it touches controls.
            _th.Elapsed += (object sender, ElapsedEventArgs ee) =>
            {
                _th.Stop();
                Device.BeginInvokeOnMainThread(() => Filter());
            };

            DataIni = new DateTime(2018, 1, 1);
            DataFin = DateTime.Today;

            Title = "Situazione";
        }
        /// <summary>
        /// Re-entry guard shared by the supplier entry and switch handlers; it is set while they
        /// change controls whose events would call them again.
        /// </summary>
        bool nomore = false;

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var item = args.SelectedItem as BrivoTia.Util.GruppoLotti;
            if (item == null)
                return;
            await Navigation.PushAsync(new StockListPage(item));

            // Deselect Item
            ItemsListView.SelectedItem = null;
        }

        public DateTime DataIni { get; set; }
        public DateTime DataFin { get; set; }

        /// <summary>
        /// Reuses the debounce path so a date change refilters like a search edit.
        /// </summary>
        void Data_DateSelected(object sender, DateChangedEventArgs e)
        {
            SearchBar_TextChanged(null, null);
        }

        /// <summary>
        /// Sums residual weight times lot cost over every lot of every shown group; lots with zero
        /// or negative residual add nothing. Example: residuals 2 and -1 at cost 3.5 give 2 × 3.5 =
        /// 7.
        /// </summary>
        public Decimal Costo
        {
            get
            {
                var listone = ItemsListView.ItemsSource as List<BrivoTia.Util.GruppoLotti>;
                if (listone != null)
                    return (from a in listone.AsParallel() select a.Sum(o => o.PesoResiduo > 0 ? o.PesoResiduo * o.Lotto.Costo : 0)).Sum();
                else
                    return 0;
            }

        }
        /// <summary>
        /// Same sum as Costo but priced with PrezzoConsigliato, so Ricavo is the margin on positive
        /// residual stock.
        /// </summary>
        public Decimal Valore
        {
            get
            {
                var listone = ItemsListView.ItemsSource as List<BrivoTia.Util.GruppoLotti>;
                if (listone != null)
                    return listone.Sum(a => a.Sum(o => (o.PesoResiduo > 0) ? o.PesoResiduo * o.Lotto.PrezzoConsigliato : 0));
                else
                    return 0;
            }

        }
        public decimal Ricavo
        {
            get { return Valore - Costo; }
        }
        

        protected override void OnAppearing()
        {
            base.OnAppearing();
            
            viewModel = AppManager.Magazzino;

            // Until lots finish loading, the page waits for the "CompletedLotto" message and only
            // then binds and filters.
            if (!AppManager.Lotti.LoadComplete)
            {
                Title = "Caricamento in corso ... Attendere";
                MessagingCenter.Subscribe<List<Lotto>>(this, "CompletedLotto", (lotti) =>
                {
                    // One-shot: a later appearing subscribes again if lots are still loading.
                    MessagingCenter.Unsubscribe<List<Lotto>>(this, "CompletedLotto");
                    BindingContext = this;
                    // Starts a load only when nothing is loaded, loading hasn't completed and none
                    // is running; otherwise the totals are refreshed from the current list.
                    if (viewModel.Items.Count == 0 && !viewModel.LoadComplete && !viewModel.IsBusy)
                        viewModel.LoadItemsCommand.Execute(null);
                    else
                    {
                        OnPropertyChanged("Valore");
                        OnPropertyChanged("Costo");
                        OnPropertyChanged("Ricavo");
                    }
                    ReloadData();
                    Title = "Situazione";

                });
            }
            else
            {
                BindingContext = this;

                if (viewModel.Items.Count == 0 && !viewModel.LoadComplete && !viewModel.IsBusy)
                    viewModel.LoadItemsCommand.Execute(null);
                else
                {
                    OnPropertyChanged("Valore");
                    OnPropertyChanged("Costo");
                    OnPropertyChanged("Ricavo");
                }

                // Reapplies an existing search, or lists every group, when returning to the page.
                Filter();
            }
        }
        
        void Filter()
        {
            if (viewModel == null)
                return;

            // Active stock and history records are filtered together, so both show in the groups.
            var gruppi = new List<Util.GruppoLotti>();

            var stocks = new List<Stock>();
            stocks = viewModel.Items.ToList();
            stocks.AddRange(viewModel.Storico.Items);

            if (!string.IsNullOrEmpty(searchbar1.Text))
            {
                var fi = searchbar1.Text.ToLower();

                // A fixed search text keeps only records whose backup lot has no article code
                // instead of running the text match.
                if (fi == "rossimario")
                {
                    stocks = stocks.AsParallel().Where(o => o.LottoBackup.CodiceArticolo == null).ToList();
                }
                else
                    stocks = stocks.AsParallel().Where(o => (o.Text ?? "").ToLower().Contains(fi) || (o.CodiceArticolo ?? "").ToLower().Contains(fi) || (o.Lotto?.BarCode ?? "").ToLower().Contains(fi) || o.Titolo1.ToLower().Contains(fi)).ToList();
            }
            // A '#' in the supplier entry switches to tag mode. Example: "#bio#extra" splits into
            // "", "bio", "extra"; the empty part is skipped, and the ids of every supplier whose
            // tag contains a part are collected.
            if (!string.IsNullOrEmpty(privato_entry.Text) && privato_entry.Text.Contains('#'))
            {
                var filter = new List<string>();

                var relTag = new List<string>();

                string[] tags = privato_entry.Text?.Split('#');

                if (tags != null)
                {
                    foreach (string tag in tags)
                    {
                        if (!string.IsNullOrEmpty(tag))
                        {
                            var forni = AppManager.Fornitori.Items.Where(o => !string.IsNullOrEmpty(o.Tag) && o.Tag.ToLower().Contains(tag.ToLower().Trim()));
                            foreach (var f in forni)
                                filter.Add(f.Id);
                        }
                    }

                    gruppi = viewModel.GetGruppi(stocks, filter, relTag, DataIni, DataFin);
                }
            }
            else
                gruppi = viewModel.GetGruppi(stocks, _fornitore?.Id, null, DataIni, DataFin);

            // giaciord sorts by residual weight, largest first; otherwise groups sort by article
            // code.
            if (giaciord.IsToggled)
                gruppi = gruppi.OrderByDescending(o => o.PesoResiduo).ToList();
            else
                gruppi = gruppi.OrderBy(o => o.CodiceArticolo).ToList();

            ItemsListView.ItemsSource = gruppi;
            // The totals read ItemsSource, so they are raised again after it changes.
            OnPropertyChanged("Valore");
            OnPropertyChanged("Costo");
            OnPropertyChanged("Ricavo");
        }

        async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            if (aggiorna == sender)
                viewModel.LoadItemsCommand.Execute(null);
            else if (print == sender)
            {
                var listone = ItemsListView.ItemsSource as List<BrivoTia.Util.GruppoLotti>;
                if (listone == null)
                    return;
                var righe = new List<Item> { };
                // Groups print by description, and groups with less than one residual piece are
                // skipped.
                foreach (var gruppo in listone.OrderBy(o => o.DescrizioneArticolo).ToList())
                {
                    if (gruppo.PezziResidui < 1.0m)
                        continue;

                    var disponibili = gruppo.Where(o => o.PezziResidui > 0);
                    var sb = new StringBuilder();
                    foreach (var variante in disponibili)
                    {
                        sb.Append($"{variante.Variante}, ");
                    }
                    // Drops the trailing ", " left by the loop, so "A, B, " becomes "A, B".
                    if (sb.Length> 0)
                        sb.Remove(sb.Length - 2, 2);

                    // Each printed row takes its code and lot from the group's first entry; the
                    // edits below change the Lotto returned by BinaryClone.
                    var riga = new Stock
                    {
                        CodiceArticolo = gruppo[0].CodiceArticolo,
                        Lotto = Serializzatore<Lotto>.BinaryClone(gruppo[0].Lotto),
                        Description = sb.ToString()
                    };
                    // The piece count is truncated, so 3.7 residual pieces print as 3.
                    riga.Lotto.Quanto = (int)gruppo.PezziResidui;
                    // Example: a price of 12.20 becomes 0.6 × 12.20 / 1.22 = 6.00.
                    riga.Lotto.Prezzo = 0.6m * riga.Lotto.Prezzo / 1.22m;
                    righe.Add(riga);
                }

                await DependencyService.Get<IStampa>().Stampa(righe, "Magazzino", "Al " + DateTime.Now.ToShortDateString(), null, Parent as Page);
            }
        }

        void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            _th.Stop();
            _th.Start();                                  
        }


        Fornitore _fornitore;

        /// <summary>
        /// Resolves the entry text to a single supplier, then refilters.
        /// </summary>
        void privato_entry_TextChanged(object sender, TextChangedEventArgs e)
        {            
            if (nomore)
                return;

            nomore = true;

            string testo = privato_entry.Text;

            if (testo.Length > 0)
            {
                var codice = privato_entry.Text;
                var cerca = privato_entry.Text.ToLower();
                // Codes shorter than 8 characters are left-padded with zeros to 7, so "123" is
                // compared as "0000123"; longer text is compared unchanged.
                if (codice.Length < 8)
                    codice = codice.PadLeft(7, '0');
                // Takes the first supplier whose code matches exactly or whose name contains the
                // lowercased text.
                _fornitore = AppManager.Fornitori.Items.FirstOrDefault(o => o.CodiceCliente == codice || o.Nome.ToLower().Contains(cerca));

            }
            else
            {
                _fornitore = null;
            }

            if (_fornitore != null)
                forniname.Text = _fornitore.Nome;
            else
                forniname.Text = "";

            ReloadData();

            nomore = false;
        }

        /// <summary>
        /// Opens the supplier list and waits for one "SelectFornitore" message; writing the chosen
        /// code into the entry fires its change handler, which does the lookup and filtering.
        /// </summary>
        async void Fornitore_Clicked(object sender, EventArgs e)
        {
            MessagingCenter.Subscribe<Fornitore>(this, "SelectFornitore", (select) =>
            {
                MessagingCenter.Unsubscribe<Fornitore>(this, "SelectFornitore");
                // check se sono nella pagina corrente, perchè potrebbe essere tornato all'home
                if (!Navigation.NavigationStack.Contains(Parent)) return;

                privato_entry.Text = select.CodiceCliente;
            });

            await Navigation.PushAsync(new FornitoriPage(true));
        }
        
        /// <summary>
        /// Keeps the two sort switches exclusive, with prodord turned on whenever giaciord is off;
        /// setting IsToggled raises this event again, which nomore stops.
        /// </summary>
        void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            if (nomore)
                return;

            nomore = true;

            if (sender == giaciord)
            {
                prodord.IsToggled = false;
            }
            else if (sender == prodord)
            {
                giaciord.IsToggled = false;
            }
            if (!giaciord.IsToggled)
                prodord.IsToggled = true;

            Filter();
            nomore = false;
        }

        private void ReloadData()
        {
            Filter();
        }

        /// <summary>
        /// Removes both message subscriptions and stops and disposes the timer, so neither can call
        /// Filter on this page afterwards.
        /// </summary>
        public void CleanUp()
        {
            MessagingCenter.Unsubscribe<Fornitore>(this, "SelectFornitore");
            MessagingCenter.Unsubscribe<List<Lotto>>(this, "CompletedLotto");
            _th.Stop();
            _th.Dispose();
        }
    }   
}
