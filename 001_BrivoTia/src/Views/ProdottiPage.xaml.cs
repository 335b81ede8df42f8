/*
 * Shows the shared product list from AppManager.Prodotti, either to open a product for editing or,
 * in selection mode, to hand the tapped product back through MessagingCenter and close the page.
 * Each search trigger restarts a 500 ms timer, and when it fires the search runs on the main
 * thread, showing either the whole list or a filtered query. Appearing loads items only when the
 * list is empty, not yet complete and not busy, then triggers a search. Deleting sends a message
 * and triggers the search again.
 */
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrivoTia.Models;

namespace BrivoTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProdottiPage : ContentPage
    {
        ViewModels.ProdottiViewModel viewModel;
        bool _selection;
        /// <summary>
        /// Debounce timer for the search; its Elapsed event is raised off the UI thread, so the
        /// handler marshals the search to the main thread.
        /// </summary>
        System.Timers.Timer _th = new System.Timers.Timer();

        /// <summary>
        /// With selection true, tapping a product returns it instead of opening the editor; a call
        /// with no arguments binds to the parameterless constructor below, not this one.
        /// </summary>
        public ProdottiPage(bool selection = false)
        {
            InitializeComponent();
            _th.Interval = 500;
            _th.Elapsed += (sender, ee) =>
            {
                // Stopping here makes each restart fire only once, since the timer otherwise
                // repeats every interval.
                _th.Stop();
                Device.BeginInvokeOnMainThread(() => CercaLotto(searchbar1.Text));
            };
            BindingContext = viewModel = AppManager.Prodotti;
            Title = viewModel.Title;
            this.AddCommonToolbar();
            _selection = selection;
        }

        public ProdottiPage()
        {
            InitializeComponent();
            _th.Interval = 500;
            _th.Elapsed += (sender, ee) =>
            {
                _th.Stop();
                Device.BeginInvokeOnMainThread(() => CercaLotto(searchbar1.Text));
            };
            BindingContext = viewModel = AppManager.Prodotti;
            Title = viewModel.Title;
            this.AddCommonToolbar();
            _selection = false;
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var item = args.SelectedItem as Prodotto;
            if (item == null) return;

            if (_selection)
            {
                MessagingCenter.Send(item, "SelectProdotto");
                await Navigation.PopAsync();
            }
            else
            {
                // The editor gets a copy reloaded by Id rather than the list's instance.
                await Navigation.PushAsync(new EditProdotto(await AppManager.Prodotti.GetItemAsync(item.Id)));
                // Manually deselect item.
                ItemsListView.SelectedItem = null;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (viewModel.Items.Count == 0 && !viewModel.LoadComplete && !viewModel.IsBusy)
                viewModel.LoadItemsCommand.Execute(null);

            // Starts the debounce so ItemsSource is assigned about 500 ms after the page appears.
            SearchBar_TextChanged(null, null);
}

        private async void Button_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            // Each row's button carries its product as BindingContext; other contexts are ignored.
            var prodotto = button.BindingContext as Prodotto;
            if (prodotto == null) return;

            await Navigation.PushAsync(new NewProdottoPage(await AppManager.Prodotti.GetItemAsync(prodotto.Id)));
            // Manually deselect item.
            ItemsListView.SelectedItem = null;
        }

        private async void Button_Clicked_1(object sender, EventArgs e)
        {
            var button = sender as Button;
            var prodotto = button.BindingContext as Prodotto;
            if (prodotto == null) return;

            var conferma = await DisplayAlert("Eliminazione", "Eliminare l'oggetto selezonato?", "Elimina", "Annulla");
            if (conferma)
            {
                // The message receiver performs the deletion; the search is re-run so the list
                // reflects it.
                MessagingCenter.Send(prodotto, "DeleteProdotto");
                SearchBar_TextChanged(null, null);
            }
        }

        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // The sender is matched against the named toolbar items, refresh or add.
            if (aggiorna == sender)
            {
                viewModel.LoadItemsCommand.Execute(null);
            }
            else
                if (aggiungi == sender)
                await Navigation.PushAsync(new EditProdotto(new Prodotto()));
        }

        void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Stop then Start resets the countdown, so typing "abc" quickly runs one search 500 ms
            // after the last key.
            _th.Stop();
            _th.Start();
        }

        void CercaLotto(string testo)
        {
            try
            {
                // A null or empty query shows the full collection; any failure is sent as an
                // "Error" message instead of being thrown.
                if (string.IsNullOrEmpty(searchbar1.Text))
                    ItemsListView.ItemsSource = viewModel.Items;
                else
                {
                    Filter();
                }
            }
            catch (Exception e)
            {
                MessagingCenter.Send(e, "Error");
            }
        }

        void Filter()
        {
            // Matching is case-insensitive substring: query "AB" becomes "ab" and matches Codice
            // "xab1", or a Barcode, Nome or any variation sku containing it; null fields count as
            // empty.
            var fi = searchbar1.Text.ToLower();
            // The filter is a lazy query: it is re-evaluated against viewModel.Items whenever the
            // list enumerates it, not captured once, and keeps the list's order.
            var tt = (from o in viewModel.Items.AsParallel().AsOrdered()
                      where
                      (o.Codice ?? "").ToLower().Contains(fi)
                      ||
                      (o.Barcode ?? "").ToLower().Contains(fi)
                      ||
                      (o.Nome ?? "").ToLower().Contains(fi)
                      ||
                      o.Variazioni?.FirstOrDefault(a => ((a.sku ?? "").ToLower().Contains(fi)) ) != null
                      select o);
            ItemsListView.ItemsSource = tt;
        }
    }
}
