/*
 * Shows the orders held by the shared AppManager.Ordini view model, either to browse them or to
 * pick one. In picker mode a tapped order is sent as a "SelectOrdine" message and the page closes
 * itself. A search bar filters the list by customer name, and the filter is reapplied when the
 * page appears and after a delete is confirmed and sent as "DeleteOrdine".
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrivoTia.Models;
using BrivoTia.Views;
using BrivoTia.ViewModels;

namespace BrivoTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrdiniPage : ContentPage
    {
        OrdiniViewModel viewModel;
        /// <summary>
        /// When true, tapping an order hands it back to the caller instead of leaving the page
        /// open.
        /// </summary>
        private bool _selection;
        public OrdiniPage()
        {
            InitializeComponent();

            BindingContext = viewModel = AppManager.Ordini;
            Title = viewModel.Title;
            this.AddCommonToolbar();
            _selection = false;

        }
        /// <summary>
        /// A call with no argument binds to the parameterless constructor, so this one runs only
        /// when selection is passed.
        /// </summary>
        public OrdiniPage(bool selection = false)
        {
            InitializeComponent();

            BindingContext = viewModel = AppManager.Ordini;
            Title = viewModel.Title;
            this.AddCommonToolbar();
            _selection = selection;

        }
        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var item = args.SelectedItem as Ordine;
            if (item == null)
                return;
            if (_selection)
            {
                MessagingCenter.Send(item, "SelectOrdine");
                await Navigation.PopAsync();
                return;
            }
            // Clearing the selection lets the same row be tapped again; the event this raises
            // carries null and returns at the check above.
            ItemsListView.SelectedItem = null;

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Loads only once: the list is empty, no load has finished and none is running.
            if (viewModel.Items.Count == 0 && !viewModel.LoadComplete && !viewModel.IsBusy)
                viewModel.LoadItemsCommand.Execute(null);

            // The null arguments are fine because the handler reads only searchbar1.Text.
            SearchBar_TextChanged(null, null);

        }

        async void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            var button = sender as Button;

            var ordine = button.BindingContext as Ordine;
            if (ordine == null) return;
            ItemsListView.SelectedItem = null;

        }

        async void Button_Clicked_1(System.Object sender, System.EventArgs e)
        {
            var button = sender as Button;

            var ordine = button.BindingContext as Ordine;
            if (ordine == null) return;
            bool conferma = await DisplayAlert("Eliminazione", "Eliminare l'oggetto selezonato?", "Elimina", "Annulla");
            if (conferma)
            {
                MessagingCenter.Send(ordine, "DeleteOrdine");
                SearchBar_TextChanged(null, null);
            }

        }

        async void ToolbarItem_Clicked(System.Object sender, System.EventArgs e)
        {
            // The shop's new and changed orders come into the list through AggiornaListaOrdini.
            if (aggiorna == sender) await AppManager.AggiornaListaOrdini();
        }

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // With no text, the full Items collection is shown unfiltered.
            if (String.IsNullOrEmpty(searchbar1.Text)) { ItemsListView.ItemsSource = viewModel.Items; return; }

            Filter();


        }
        private void Filter()
        {
            string filter = searchbar1.Text.ToLower();

            // The null checks cover missing first or last names, and guest orders, which have no
            // WooCliente.
            var query = viewModel.Items.Where(o=>(o.WooCliente?.first_name??"").ToLower().Contains(filter) || (o.WooCliente?.last_name??"").ToLower().Contains(filter));

            // The query is lazy and runs each time the list enumerates it; for example, "MA"
            // becomes "ma" and matches the last name "Amato".
            ItemsListView.ItemsSource = query;



        }


    }
}
