/*
 * Lists customers from the view model returned by AppManager.Clienti, in either selection mode or
 * management mode. In selection mode, tapping a row sends it as a SelectCliente message and closes
 * the page. In management mode, tapping a row or its edit button opens NewClientePage with a copy
 * fetched by Id. SearchBar_TextChanged rebuilds the list source when the search text changes, when
 * the page appears, after a delete and on each ModifyListCliente message. Deletion only sends
 * DeleteCliente after confirmation, for a subscriber to carry out.
 */
using BrivoTia.Models;
using BrivoTia.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivoTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientiPage : ContentPage
    {
        /// <summary>
        /// Set from AppManager.Clienti and also used as BindingContext; its Items back every list
        /// source this page builds.
        /// </summary>
        ClientiViewModel viewModel;
        /// <summary>
        /// When true, a tap returns the customer to the previous page instead of opening the
        /// editor, and the lists leave out some customers.
        /// </summary>
        private bool _selection;
        private bool resiimballi;

        public ClientiPage(bool selection = false)
        {
            InitializeComponent();

            BindingContext = viewModel = AppManager.Clienti;
            Title = viewModel.Title;
            this.AddCommonToolbar();
            // The handler ignores its arguments, so nulls are passed; any Cliente sent under this
            // name triggers a rebuild of the current view.
            MessagingCenter.Subscribe<Cliente>(this, "ModifyListCliente", o => SearchBar_TextChanged(null, null));
            _selection = selection;

            if (_selection)
                ItemsListView.ItemsSource = viewModel.Items.Where(o => o.Attivo);
        }

        public ClientiPage()
        {
            InitializeComponent();

            BindingContext = viewModel = AppManager.Clienti;
            Title = viewModel.Title;
            this.AddCommonToolbar();
            MessagingCenter.Subscribe<Cliente>(this, "ModifyListCliente", o => SearchBar_TextChanged(null, null));
            _selection = false;
            if (_selection)
                ItemsListView.ItemsSource = viewModel.Items.Where(o => o.Attivo);
        }
        /// <summary>
        /// Any string picks this overload; its value is not read, and only resiimballi is set
        /// differently.
        /// </summary>
        public ClientiPage(string resi)
        {
            InitializeComponent();

            BindingContext = viewModel = AppManager.Clienti;
            Title = viewModel.Title;
            this.AddCommonToolbar();
            MessagingCenter.Subscribe<Cliente>(this, "ModifyListCliente", o => SearchBar_TextChanged(null, null));
            _selection = false;
            resiimballi = true;
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var item = args.SelectedItem as Cliente;
            // Clearing SelectedItem below raises this event again with a null item, which returns
            // here.
            if (item == null)
                return;

            if (_selection)
            {
                // The customer is broadcast before the pop, so the page underneath gets it as this
                // one closes.
                MessagingCenter.Send<Cliente>(item, "SelectCliente");
                await Navigation.PopAsync();
                return;
            }

            // The editor receives the item fetched again by Id, not the row's own instance.
            await Navigation.PushAsync(new NewClientePage(await AppManager.Clienti.GetItemAsync(item.Id)));

            // Manually deselect item.
            ItemsListView.SelectedItem = null;
        }


        async void AddItem_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new NewClientePage());
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Loads at most once: skipped if items exist, a load already finished (even with no
            // results) or one is running.
            if (viewModel.Items.Count == 0 && !viewModel.LoadComplete && !viewModel.IsBusy)
                viewModel.LoadItemsCommand.Execute(null);

            // Reapplies the search text and mode after returning from the editor or another page.
            SearchBar_TextChanged(null, null);
        }

        private async  void Button_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            // Each row's button has that row's Cliente as its BindingContext.
            var cliente = button.BindingContext as Cliente;
            if (cliente == null)
                return;
            await Navigation.PushAsync(new NewClientePage(await AppManager.Clienti.GetItemAsync(cliente.Id)));

            // Manually deselect item.
            ItemsListView.SelectedItem = null;
        }

        private async void Button_Clicked_1(object sender, EventArgs e)
        {
            var button = sender as Button;
            var cliente = button.BindingContext as Cliente;
            if (cliente == null)
                return;
            var conferma =  await DisplayAlert("Eliminazione", "Eliminare l'oggetto selezonato?", "Elimina","Annulla");
            if (conferma)
            {
                MessagingCenter.Send<Cliente>(cliente, "DeleteCliente");
                // A filtered source is a separate list that does not follow later changes to
                // Items: it is rebuilt here and again on ModifyListCliente, once the delete is done.
                SearchBar_TextChanged(null, null);
            }
        }

        async void ToolbarItem_Clicked(object sender, EventArgs e)
        {

            // Both toolbar items share this handler and are told apart by reference.
            if (aggiorna==sender)
                viewModel.LoadItemsCommand.Execute(null);
            else if (aggiungi == sender)
                await Navigation.PushAsync(new NewClientePage());
        }

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Selection lists only the active customers; management lists them all.
            if (string.IsNullOrEmpty(searchbar1.Text))
                if (!_selection)
                    ItemsListView.ItemsSource = viewModel.Items;
                else
                    ItemsListView.ItemsSource = viewModel.Items.Where(o => o.Attivo);
            else
            {
              
                Filter();
            }

        }
        private void Filter()
        {
            // Both sides are lowercased, so "ros" matches a Nome of "Rossi" or a Tag of "ROSSO".
            string ff = searchbar1.Text.ToLower();
            List<Cliente> list = new List<Cliente>(viewModel.Items.Where(o => (o.Nome??"").ToLower().Contains(ff) || (o.PartitaIVA ?? "").ToLower().Contains(ff)
            || (o.NomeReferente ?? "").ToLower().Contains(ff) || (o.Tag ?? "").ToLower().Contains(ff) || (o.Description ?? "").ToLower().Contains(ff)));
            // Here selection mode drops customers whose Disabilitato is true, while the
            // empty-search case keeps those with Attivo set.
            if( _selection)
                list.RemoveAll(o => o.Disabilitato == true);

            // This is a snapshot, so it stays as it is until the search text changes, the page
            // reappears or the list of customers changes.
            ItemsListView.ItemsSource = list;
        }
    }
}
