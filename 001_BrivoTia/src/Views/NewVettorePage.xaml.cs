/*
 * Lets the user view and edit a Vettore and its list of Contatto entries; the list is changed only
 * through MessagingCenter messages. Each constructor subscribes to EditContatto, AddContatto and
 * DeleteContatto. Each handler unsubscribes all three once the page is off the navigation stack.
 * Toolbar commands publish the Vettore as AddVettore or EditVettore, or open NewContattoPage.
 * CleanUp removes the subscriptions.
 */
using BrivoTia.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivoTia.Views
{
    /// <summary>
    /// Pagina per mostrare e inserire i dati dei vettori
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewVettorePage : ContentPage, ICleanUp
    {
        /// <summary>
        /// True only when the parameterless constructor runs; Save_Clicked uses it to choose
        /// between AddVettore and EditVettore.
        /// </summary>
        private bool nuovo;
        public Vettore Item { get; set; }

        public NewVettorePage()
        {
            InitializeComponent();
            nuovo = true;
            // A new Vettore gets a fresh GUID string as its Id.
            Item = new Vettore() { Id = Guid.NewGuid().ToString() };
            BindingContext = this;
            this.Title = "Nuovo";
            this.AddCommonToolbar();
            this.AddHandler();
        }

        public NewVettorePage(Vettore vettore)
        {
            InitializeComponent();
            // Item is the passed instance itself, and nuovo stays false, so Save sends
            // EditVettore.
            Item = vettore;
            BindingContext = this;
            this.Title = "Nuovo";
            this.AddCommonToolbar();
            this.AddHandler();
        }

        void AddHandler()
        {
            MessagingCenter.Subscribe<Contatto>(this, "EditContatto", (contatto) =>
            {
                // A page that left the stack without CleanUp would keep receiving messages, so the
                // first message after that unsubscribes it and is ignored.
                if (!Navigation.NavigationStack.Contains(this))
                {
                    this.RemoveHandler();
                    return;
                }
                // Contacts are matched by Id, not by reference. If no contact has that Id, the
                // message changes nothing.
                var c = Item.Contatti.Where(arg => arg.Id == contatto.Id).FirstOrDefault();
                if (c != null)
                {
                    // Removing and inserting at the same index keeps the edited contact in its
                    // original position.
                    var index = Item.Contatti.IndexOf(c);
                    Item.Contatti.RemoveAt(index);
                    Item.Contatti.Insert(index, contatto);
                }
            });

            MessagingCenter.Subscribe<Contatto>(this, "AddContatto", (contatto) =>
            {
                if (!Navigation.NavigationStack.Contains(this))
                {
                    this.RemoveHandler();
                    return;
                }
                Item.Contatti.Add(contatto);
            });

            MessagingCenter.Subscribe<Contatto>(this, "DeleteContatto", (contatto) =>
            {
                if (!Navigation.NavigationStack.Contains(this))
                {
                    this.RemoveHandler();
                    return;
                }
                var c = Item.Contatti.Where(arg => arg.Id == contatto.Id).FirstOrDefault();
                if (c != null)
                    Item.Contatti.Remove(c);
            });
        }

        void RemoveHandler()
        {
            MessagingCenter.Unsubscribe<Contatto>(this, "EditContatto");
            MessagingCenter.Unsubscribe<Contatto>(this, "AddContatto");
            MessagingCenter.Unsubscribe<Contatto>(this, "DeleteContatto");
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var item = args.SelectedItem as Contatto;
            if (item == null)
                return;

            // The page gets the result of BinaryClone, not the list entry. The list changes only
            // when an EditContatto message with a matching Id arrives.
            await Navigation.PushAsync(new NewContattoPage(Serializzatore<Contatto>.BinaryClone(item)));

            // Manually deselect item.
            ContactListView.SelectedItem = null;
        }

        async void Save_Clicked(object sender, EventArgs e)
        {
            ToolbarItem tb = sender as ToolbarItem;
            // The action is chosen by the toolbar item's text. Any other text does nothing.
            if (tb.Text == "Salva")
            {
                if (nuovo)
                    MessagingCenter.Send<Vettore>(Item, "AddVettore");
                else
                    MessagingCenter.Send<Vettore>(Item, "EditVettore");
                await Navigation.PopAsync();
            }
            else if (tb.Text == "Aggiungi Contatto")
            {
                await Navigation.PushAsync(new NewContattoPage());
            }
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            Button button = sender as Button;
            // The button's BindingContext is its row's Contatto. Deletion goes through the
            // DeleteContatto message, which this page's own handler receives and removes by Id.
            Contatto item = button.BindingContext as Contatto;
            if (item != null)
            {
                bool ok = await DisplayAlert("Eliminazione", "Eliminare l'oggetto selezonato?", "Elimina", "Annulla");
                if (ok)
                    MessagingCenter.Send<Contatto>(item, "DeleteContatto");
            }
        }
        public void CleanUp()
        {
            // Unsubscribes all three contact messages.
            this.RemoveHandler();
        }
    }
}
