/*
 * Lists warehouse stock lots from the shared store AppManager.Magazzino and narrows them by the
 * search bar text once typing pauses for half a second. Each text change restarts a timer whose
 * tick runs the search on the main thread; an empty query shows the page's Items, otherwise a
 * case-insensitive match over codes, descriptions and barcode. In selection mode a picked lot is
 * sent as "SelectStock" and the page closes. Row controls archive or restore a lot, print it, or
 * stamp its last control, and the toolbar reload rebuilds the list after the store reports
 * completion.
 */
using BrivoTia.Models;
using BrivoTia.Services;
using BrivoTia.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace BrivoTia.Views
{
    public partial class StockSearchPage : ContentPage
    {
        private MagazzinoViewModel viewModel { get; set; }
        public ObservableCollection<Stock> Items { get; set; }
        /// <summary>
        /// One-shot debounce timer shared by the text-change handler and the search.
        /// </summary>
        private System.Timers.Timer _th = new System.Timers.Timer();
        public StockSearchPage(List<Stock> zippo)
        {
            InitializeComponent();
            _th.Interval = 500; // Mezzo secondo di attesa
            // Elapsed fires off the UI thread, so the handler stops the timer to run once and
            // marshals the search to the main thread, where the list view may be touched.
            _th.Elapsed += (sender, ee) =>
            {
                // Stoppa timer
                _th.Stop();
                // Aggiorna interfaccia
                Device.BeginInvokeOnMainThread(() => CercaLotto( searchbar1.Text));
            };

            viewModel = AppManager.Magazzino;
            // Only lots with pieces left are listed at start; this snapshot does not follow later
            // changes to the shared store until the page's refresh.
            Items = new ObservableCollection<Stock>(viewModel.Items.Where(o => o.PezziResidui > 0));
            BindingContext = this;
        }

        private bool load = false;
        private bool _selection;
        private bool inesaurimento = false;
        private bool storico = false;
        /// <summary>
        /// Passing search as true puts the page in selection mode, used by OnItemSelected.
        /// </summary>
        public StockSearchPage(List<Stock> zippo, bool search = false) : this(zippo)
        {
            _selection = search;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Low-stock view: lots not yet exhausted whose remaining weight or pieces are at most
            // 10, so a lot with 12 pieces but weight 8 is kept.
            if (inesaurimento)
            {
                var scorte = AppManager.Magazzino.Items.Where(o => !o.IsEsaurito && (o.PesoResiduo <= 10 || o.PezziResidui <= 10));
                Items = new ObservableCollection<Stock>(scorte);
            }
            else
            if (load)
            {
                Items = AppManager.Magazzino.Items;
            }
            // Bindings only see a reassigned Items after this notification.
            OnPropertyChanged(nameof(Items));
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var item = args.SelectedItem as Stock;
            if (item == null)
                return;
            // In selection mode the chosen lot goes to subscribers and the page is popped, so the
            // selection is not cleared.
            if (_selection)
            {
                MessagingCenter.Send(item,"SelectStock");
                await Navigation.PopAsync();
                return;
            }
            // Manually deselect item.
            ((ListView)sender).SelectedItem = null;
        }
        /// <summary>
        /// Keeps items where any of five fields contains the lowercased query, with null fields
        /// treated as empty; "AB" becomes "ab" and matches code "XAB1". The parallel query is lazy
        /// and is enumerated when the list view reads it.
        /// </summary>
        void Filter()
        {
            string fi = searchbar1.Text.ToLower();
            var filtrati = Items.AsParallel()
                .Where(o =>
                (o.CodiceArticolo ?? "").ToLower().Contains(fi)
                || (o.Lotto?.DescArticolo ?? "").ToLower().Contains(fi)
                || (o.Description ?? "").ToLower().Contains(fi)
                || (o.Lotto?.BarCode ?? "").ToLower().Contains(fi)
                || (o.CodiceVariante ?? "").ToLower().Contains(fi) );
            ItemsListView.ItemsSource = filtrati;
        }
        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            if (aggiorna == sender)
            {
                // Once the shared store has reloaded, the page's list is taken again from it.
                MessagingCenter.Subscribe<List<Stock>>(this, "CompletedStock", (lista) =>
                {
                    MessagingCenter.Unsubscribe<List<Stock>>(this, "CompletedStock");
                    Items = new ObservableCollection<Stock>(viewModel.Items.Where(o => o.PezziResidui > 0));
                    OnPropertyChanged(nameof(Items));
                    CercaLotto(searchbar1.Text);
                });
                // Subscribing before starting the load means the completion message cannot arrive
                // unheard.
                AppManager.Magazzino.LoadItemsCommand.Execute(null);
            }
        }
        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Restarting on each keystroke delays the search until 500 ms pass without typing.
            _th.Stop();
            _th.Start();
        }
        private void CercaLotto(string testo)
        {
            try
            {
                // Any exception from the search is forwarded as an "Error" message instead of
                // escaping the handler.
                if (string.IsNullOrEmpty(testo))
                {
                    ItemsListView.ItemsSource = Items;
                }
                else
                {
                    Filter();
                }
            }
            catch (Exception ee)
            {
                MessagingCenter.Send(ee, "Error");
            }
        }
        /// <summary>
        /// Static, so it spans every instance of the page; a toggle raised while another is being
        /// handled returns at once.
        /// </summary>
        private static bool busy = false;
        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            if (busy)
                return;
            busy = true;
            Switch senderButton = sender as Switch;
            Stock item = senderButton.BindingContext as Stock;
            if (item == null)
            {
                busy = false;
                return;
            }
            try
            {
                // Acts only when the switch disagrees with the stored state: on while not
                // exhausted archives, off while exhausted restores, and matching states change
                // nothing.
                if (item.SwitchEsaurito == true && item.IsEsaurito == false)
                {
                    item.IsEsaurito = true;
                    item.LastControl = item.LastControl;
                    AppManager.Magazzino.Archivia(item);
                }
                else
                if (item.SwitchEsaurito == false && item.IsEsaurito == true)
                {
                    item.IsEsaurito = false;
                    item.LastControl = item.LastControl;
                    AppManager.Magazzino.UnArchivia(item);
                }
            }
            catch (Exception ee)
            {
                MessagingCenter.Send(ee, "Error");
            }
            finally { busy = false; }
        }
        private async void Button_Clicked(object sender, EventArgs e)
        {
            var senderButton = sender as Button;
            var item = senderButton.BindingContext as Stock;
            if (item == null)
                return;
            var stampa = DependencyService.Get<IStampa>();
            // Prints one copy of the row's lot, passing the parent page.
            await stampa.Stampa(item.Lotto, Parent as Page, 1);
        }

        private void LastControl_Clicked(object sender, EventArgs e)
        {
            var senderButton = sender as Button;
            var item = senderButton.BindingContext as Stock;
            if (item == null)
                return;
            // After stamping the current time, the edit message is chosen by whether the lot is
            // archived.
            item.LastControl = DateTime.Now;
            if (item.IsEsaurito)
                MessagingCenter.Send(item, "EditArchivioStock");
            else
                MessagingCenter.Send(item, "EditStock");
        }
    }
}
