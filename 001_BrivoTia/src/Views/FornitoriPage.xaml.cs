/*
 * Shows the supplier list from AppManager.Fornitori in one of two modes: management, where
 * suppliers are edited, deleted or added, or selection (selection true), where a tapped supplier
 * is sent back with the SelectFornitore message and the page closes. SearchBar_TextChanged
 * rebuilds the shown list on appearing, on each search change, after a delete and whenever a
 * ModifyListFornitore message arrives. An empty search shows the items directly; otherwise Filter
 * builds a filtered copy.
 */
using BrivoTia.Models;
using BrivoTia.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivoTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FornitoriPage : ContentPage
    {
        /// <summary>
        /// Refers to AppManager.Fornitori rather than a new instance; every list rebuild below
        /// reads its Items.
        /// </summary>
        FornitoreViewModel viewModel;
        /// <summary>
        /// When true, tapping a row returns the supplier instead of opening it for editing, and the
        /// listing is narrowed.
        /// </summary>
        bool _selection;

        public FornitoriPage(bool selection = false)
        {
            InitializeComponent();

            BindingContext = viewModel = AppManager.Fornitori;
            Title = viewModel.Title;
            
            this.AddCommonToolbar();
            // A ModifyListFornitore message with a Fornitore re-runs the search so the list shows
            // the changed items; the message payload itself is ignored.
            MessagingCenter.Subscribe<Fornitore>(this, "ModifyListFornitore", o => SearchBar_TextChanged(null, null));

            _selection = selection;
            if (_selection)
                ItemsListView.ItemsSource = viewModel.Items.Where(o => o.Attivo == true);
        }

        /// <summary>
        /// A call with no arguments binds to this constructor rather than the optional-parameter
        /// one, so it opens the page in management mode.
        /// </summary>
        public FornitoriPage()
        {
            InitializeComponent();

            BindingContext = viewModel = AppManager.Fornitori;
            Title = viewModel.Title;

            this.AddCommonToolbar();
            MessagingCenter.Subscribe<Fornitore>(this, "ModifyListFornitore", o => SearchBar_TextChanged(null, null));

            _selection = false;
            if (_selection)
                ItemsListView.ItemsSource = viewModel.Items.Where(o => o.Attivo == true);
        }

        private async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var item = args.SelectedItem as Fornitore;
            // Clearing SelectedItem below raises this event again with a null item, which this
            // check ignores.
            if (item == null)
                return;

            if (_selection)
            {
                MessagingCenter.Send(item, "SelectFornitore");
                await Navigation.PopAsync();
            }
            else
            {
                // The editor gets the item fetched again by Id from the view model, not the row
                // object; clearing the selection afterwards lets the same row be tapped again.
                await Navigation.PushAsync(new NewFornitorePage(await AppManager.Fornitori.GetItemAsync(item.Id)));
                ItemsListView.SelectedItem = null;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Loads only when nothing is loaded yet: an empty list whose load already finished, or
            // a load still running, is not started again.
            if (viewModel.Items.Count == 0 && !viewModel.LoadComplete && !viewModel.IsBusy)
                viewModel.LoadItemsCommand.Execute(null);

            SearchBar_TextChanged(null, null);
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            Button button = sender as Button;
            // The button sits in a row template, so its BindingContext is that row's supplier.
            Fornitore fornitore = button.BindingContext as Fornitore;
            if (fornitore == null)
                return;

            await Navigation.PushAsync(new NewFornitorePage(await AppManager.Fornitori.GetItemAsync(fornitore.Id)));
            ItemsListView.SelectedItem = null;
        }

        async void Button_Clicked_1(object sender, EventArgs e)
        {
            Button button = sender as Button;
            Fornitore fornitore = button.BindingContext as Fornitore;
            if (fornitore == null)
                return;

            var answer = await DisplayAlert("Eliminazione", "Eliminare l'oggetto selezonato?", "Elimina", "Annulla");
            if (answer)
            {
                // The deletion is done by whoever subscribes to this message; the list is rebuilt
                // again when the view model's ModifyListFornitore message tells it is done.
                MessagingCenter.Send(fornitore, "DeleteFornitore");
                SearchBar_TextChanged(null, null);
            }
        }

        async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // Toolbar items are told apart by reference: aggiorna reloads through the view model,
            // aggiungi opens an empty editor.
            if (aggiorna == sender)
                viewModel.LoadItemsCommand.Execute(null);
            else if(aggiungi == sender)
                await Navigation.PushAsync(new NewFornitorePage());
        }

        async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (String.IsNullOrEmpty(searchbar1.Text))
            {
                // Selection lists only the active suppliers; management lists them all.
                if (!_selection)
                    ItemsListView.ItemsSource = viewModel.Items;
                else
                {
                    List<Fornitore> items = viewModel.Items.Where(o => o.Attivo == true).ToList();
                    ItemsListView.ItemsSource = items;
                }
            }
            else
            {
                Filter();
            }
        }

        async void Filter()
        {
            string search = searchbar1.Text.ToLower();
            // Case-insensitive substring match over five fields, with null fields read as empty;
            // for example "ros" matches a Nome of "Rossi" since both sides are lowercased.
            List<Fornitore> items = viewModel.Items.Where(o =>
                                     ((o.Nome ?? "").ToLower().Contains(search)
                                     || (o.PartitaIVA ?? "").ToLower().Contains(search)
                                     || (o.NomeReferente ?? "").ToLower().Contains(search)
                                     || (o.Tag ?? "").ToLower().Contains(search)
                                     || (o.Description ?? "").ToLower().Contains(search))
                                    ).ToList();

            // In selection mode the filtered result drops suppliers with Disabilitato true, while
            // the empty-search path keeps those with Attivo true.
            if(_selection)
                items.RemoveAll(o => o.Disabilitato == true);

            ItemsListView.ItemsSource = items;
        }
    }
}
