/*
 * Shows the list of Vettore items from the shared AppManager.Vettori view model, either as a
 * picker or as a browser for editing. In selection mode a tapped item is published on
 * MessagingCenter as "SelectVettore" and the page closes. Otherwise taps and row buttons open
 * NewVettorePage. The search bar switches the list's ItemsSource between the full Items collection
 * and a filtered query. A confirmed delete publishes "DeleteVettore" and then reapplies the
 * current search.
 */
using System.Linq;
using BrivoTia.Models;
using BrivoTia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivoTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VettoriPage : ContentPage
    {
        /// <summary>
        /// Holds the shared AppManager instance, so loaded items and load state outlive this page.
        /// </summary>
        VettoriViewModel viewModel;
        /// <summary>
        /// Set from the constructor argument; it decides whether a tap returns the item or opens it
        /// for editing.
        /// </summary>
        bool _selection = false;
        

        public VettoriPage(bool selection = false)
        {
            InitializeComponent();

            BindingContext = viewModel = AppManager.Vettori;
            Title = viewModel.Title;
            this.AddCommonToolbar();
            _selection = selection;
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var item = args.SelectedItem as Vettore;
            if (item == null)
                return;
            if (_selection)
            {
                MessagingCenter.Send<Vettore>(item, "SelectVettore");
                await Navigation.PopAsync();
            }
            else
            {
                await Navigation.PushAsync(new NewVettorePage(item));

                // Manually deselect item.
                ItemsListView.SelectedItem = null;
            }
        }

        async void AddItem_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new NewVettorePage());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Loads only once: it skips the load when items already exist, a previous load
            // completed, or a load is running.
            if (viewModel.Items.Count == 0 && !viewModel.LoadComplete && !viewModel.IsBusy)
                viewModel.LoadItemsCommand.Execute(null);

            // Re-runs the filter so the list shows the current Items under the existing search
            // text.
            if (!string.IsNullOrEmpty( searchbar1.Text))
                Filter();
        }

        

        async void Button_Clicked(object sender, System.EventArgs e)
        {

            var button = sender as Button;
            var vettore=button.BindingContext as Vettore;
            if (vettore == null)
                return;

            // Fetches the item again by Id instead of passing the instance bound to the row.
            await Navigation.PushAsync(new NewVettorePage(await AppManager.Vettori.GetItemAsync(vettore.Id)));

            // Manually deselect item.
            ItemsListView.SelectedItem = null;
        }

        async void Button_Clicked_1(object sender, System.EventArgs e)
        {
            var button = sender as Button;
            var vettore = button.BindingContext as Vettore;
            if (vettore == null)
                return;
            var result = await DisplayAlert("Eliminazione", "Eliminare l'oggetto selezonato?", "Elimina", "Annulla");
            if(result)
            {
                MessagingCenter.Send(vettore, "DeleteVettore");
                // Null arguments are fine here because the handler reads only searchbar1.Text.
                SearchBar_TextChanged(null, null);
            }
        }

        async void ToolbarItem_Clicked(object sender, System.EventArgs e)
        {
            // One handler serves both toolbar items, so it picks the action by comparing the
            // sender with the named items.
            if (aggiorna == sender)
            {
                viewModel.LoadItemsCommand.Execute(null);

            }
            else if (aggiungi == sender)
            {
                await Navigation.PushAsync(new NewVettorePage());
            }

        }

        void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(searchbar1.Text))
                ItemsListView.ItemsSource = viewModel.Items;
            else
            {
                Filter();
            }
        }

        void Filter()
        {
            // Both sides are lowered, so for example "ros" matches a Nome of "Rossi".
            var str = searchbar1.Text.ToLower();
            // Null fields count as empty strings, and an item matches when any of the five fields
            // contains the text.
            var lst = viewModel.Items.Where(o => (o.Nome ?? "").ToLower().Contains(str) ||
            (o.PartitaIVA ?? "").ToLower().Contains(str) ||
            (o.NomeReferente ?? "").ToLower().Contains(str) ||
            (o.Description??"").ToLower().Contains(str) ||
            (o.IscrizioneAlbo ?? "").ToLower().Contains(str)
            );
            ItemsListView.ItemsSource = lst;
        }


    }
}
