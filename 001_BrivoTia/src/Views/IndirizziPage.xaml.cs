/*
 * Lists a client's shipping addresses and lets the user open, add or delete them, or, in selection
 * mode, pick one. Items is the client's own collection, so adds and removes change the client
 * directly, and the page then sends "EditCliente" with the client. Results from NewIndirizzoPage
 * come back through MessagingCenter: "EditIndirizzo" is subscribed for the page's lifetime, while
 * "AddIndirizzo" is subscribed just before the add page is pushed. CleanUp drops both
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrivoTia.Models;

namespace BrivoTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IndirizziPage : ContentPage, ICleanUp
    {
        public ObservableCollection<IndirizzoSpedizione> Items { get; set; }

        Cliente _cliente;

        /// <summary>
        /// When true, tapping a row sends that address as "SelectIndirizzo" and closes the page
        /// instead of opening it for editing.
        /// </summary>
        bool _selection;

        public IndirizziPage(Cliente cliente, bool selection = false)
        {
            InitializeComponent();

            _cliente = cliente;

            Items = cliente.IndirizziSpedizione;

            BindingContext = this;

            Title = "Indirizzi di spedizione";

            this.AddCommonToolbar();

            _selection = selection;

            MessagingCenter.Subscribe<IndirizzoSpedizione>(this, "EditIndirizzo", (indirizzo) =>
            {
                // Acts only while this page is on the navigation stack and only for this client's
                // addresses, so other instances ignore edits to addresses they don't hold.
                if (Navigation.NavigationStack.Contains(this) && Items.Contains(indirizzo))
                    MessagingCenter.Send(_cliente, "EditCliente");
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Clearing first makes every binding re-read, so edits made on the pushed page show
            // even though Items is still the same collection.
            BindingContext = null;
            BindingContext = this;
        }

        private async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var item = args.SelectedItem as IndirizzoSpedizione;
            // Also skips the null selection raised when the selection is cleared below.
            if (item == null) return;

            if (_selection)
            {
                MessagingCenter.Send(item, "SelectIndirizzo");
                await Navigation.PopAsync();
                return;
            }

            await Navigation.PushAsync(new NewIndirizzoPage(item));

            // Clearing the selection lets the same row be tapped again.
            ItemsListView.SelectedItem = null;
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            Button button = sender as Button;
            // Each row's button inherits that row's address as its binding context.
            IndirizzoSpedizione indirizzo = button.BindingContext as IndirizzoSpedizione;
            if (indirizzo == null) return;

            await Navigation.PushAsync(new NewIndirizzoPage(indirizzo));

            ItemsListView.SelectedItem = null;
        }

        private async void Button_Clicked_1(object sender, EventArgs e)
        {
            Button button = sender as Button;
            IndirizzoSpedizione indirizzo = button.BindingContext as IndirizzoSpedizione;
            if (indirizzo == null) return;

            bool conferma = await DisplayAlert("Eliminazione", "Eliminare l'oggetto selezonato?", "Elimina", "Annulla");
            if (conferma)
            {
                Items.Remove(indirizzo);
                MessagingCenter.Send(_cliente, "EditCliente");
            }
        }

        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            if (aggiungi == sender)
            {
                MessagingCenter.Subscribe<IndirizzoSpedizione>(this, "AddIndirizzo", (indirizzo) =>
                {
                    // Unsubscribes at once, so each push of the add page adds at most one address.
                    MessagingCenter.Unsubscribe<IndirizzoSpedizione>(this, "AddIndirizzo");
                    if (!Navigation.NavigationStack.Contains(this)) return;

                    Items.Add(indirizzo);
                    MessagingCenter.Send(_cliente, "EditCliente");
                });

                await Navigation.PushAsync(new NewIndirizzoPage());
            }
            else if (aggiorna == sender) await Navigation.PopAsync();
        }

        public void CleanUp()
        {
            MessagingCenter.Unsubscribe<IndirizzoSpedizione>(this, "AddIndirizzo");
            MessagingCenter.Unsubscribe<IndirizzoSpedizione>(this, "EditIndirizzo");
        }
    }
}
