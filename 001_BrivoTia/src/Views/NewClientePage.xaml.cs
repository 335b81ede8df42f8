/*
 * Edits a Cliente: either the one passed in or a new one with a fresh Guid id and the next code
 * from AppManager.Clienti. Contact changes arrive as MessagingCenter messages and are applied to
 * Item.Contatti. The subscriptions end through CleanUp, or when a handler finds the page is no
 * longer on the navigation stack. Saving checks the natural-person fields, sends the client as
 * "AddCliente" or "EditCliente" depending on the constructor used, then pops the page.
 */
using BrivoTia.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace BrivoTia.Views
{
    public partial class NewClientePage : ContentPage,ICleanUp
    {
        /// <summary>
        /// True only when the parameterless constructor built the page; it decides which message
        /// Save_Clicked sends.
        /// </summary>
        bool nuovo;
        public Cliente Item { get; set; }
        public NewClientePage(Cliente cliente)
        {
            InitializeComponent();
            Item = cliente;
            // A passed-in client with no code gets the next one; its Id is left as it was.
            if (string.IsNullOrEmpty(Item.Codice))
                Item.Codice = AppManager.Clienti.GetNextCode();
            // The page is its own binding context, so the XAML reaches the client through Item and
            // the choices through Tipologie.
            BindingContext = this;
            Title = "Modifica";
            this.AddCommonToolbar();
            AddHandler();
        }
        public NewClientePage()
        {
            InitializeComponent();
            nuovo = true;
            Item = new Cliente() { Id = Guid.NewGuid().ToString(), Codice=AppManager.Clienti.GetNextCode() };
            BindingContext = this;
            Title = "Nuovo";
            this.AddCommonToolbar();
            AddHandler();
        }

        /// <summary>
        /// Each read copies Fornitore.Tipologie into a new list.
        /// </summary>
        public List<string> Tipologie
        {
            get
            {
                String[] x = Fornitore.Tipologie;
                return new List<string>(x);
            }
        }
        void AddHandler()
        {
            MessagingCenter.Subscribe<Contatto>(this, "EditContatto", (arg) =>
            {
                // A subscription that outlives the page (popped without CleanUp) removes all three
                // subscriptions on its first message and ignores that message.
                if (!Navigation.NavigationStack.Contains(this))
                {
                    RemoveHandler();
                    return;
                }
                Contatto item = Item.Contatti.Where(a=>a.Id==arg.Id).FirstOrDefault();
                if (item != null)
                {
                    // Replacing at the found index keeps the contact in the same position; an Id
                    // with no match leaves the list unchanged.
                    int y = Item.Contatti.IndexOf(item);
                    Item.Contatti.RemoveAt(y);
                    Item.Contatti.Insert(y, arg);
                }
            }, null);
            MessagingCenter.Subscribe<Contatto>(this, "AddContatto", (arg) =>
            {
                if (!Navigation.NavigationStack.Contains(this))
                {
                    RemoveHandler();
                    return;
                }
                Item.Contatti.Add(arg);
            }, null);
            MessagingCenter.Subscribe<Contatto>(this, "DeleteContatto", (arg) =>
            {
                if (!Navigation.NavigationStack.Contains(this))
                {
                    RemoveHandler();
                    return;
                }
                Contatto item = Item.Contatti.Where(a => a.Id == arg.Id).FirstOrDefault();
                if (item != null)
                    Item.Contatti.Remove(item);
            }, null);

        }
        void RemoveHandler()
        {
            MessagingCenter.Unsubscribe<Contatto>(this, "EditContatto");
            MessagingCenter.Unsubscribe<Contatto>(this, "AddContatto");
            MessagingCenter.Unsubscribe<Contatto>(this, "DeleteContatto");
        }

        private async void Save_Clicked(object sender, EventArgs e)
        {
            ToolbarItem tb = sender as ToolbarItem;
            // Only a toolbar item with the text "Salva" saves; any other sender does nothing here.
            if (tb.Text == "Salva")
            {
                // For example, a natural person with an empty CodiceFiscale gets the alert and
                // stays on the page, and no message is sent.
                if (Item.IsPersonaFisica && (string.IsNullOrEmpty(Item.CognomePersonaFisica) || string.IsNullOrEmpty(Item.NomePersonaFisica) || string.IsNullOrEmpty(Item.CodiceFiscale)))
                {
                    await DisplayAlert("Persona fisica", "Per le persone fisiche è obbligatorio indicare Nome, Cognome e Codice Fiscale.", "OK");
                    return;
                }
                if(nuovo)
                    MessagingCenter.Send(Item, "AddCliente");
                else
                    MessagingCenter.Send(Item, "EditCliente");
                // The pop comes after the send, so subscribers receive the client first.
                await Navigation.PopAsync();
            }
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            Button button = sender as Button;
            Contatto contatto = button.BindingContext as Contatto;
            if (contatto == null) return;

            bool result = await DisplayAlert("Eliminazione", "Eliminare l'oggetto selezonato?", "Elimina", "Annulla");
            if(result)
                MessagingCenter.Send(contatto, "DeleteContatto");
        }

        async void Contatto_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new NewContattoPage());
        }

        /// <summary>
        /// The contact page edits a clone; the change reaches this page with "EditContatto".
        /// </summary>
        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            if (!(args.SelectedItem is Contatto item))
                return;
            await Navigation.PushAsync(new NewContattoPage(Serializzatore<Contatto>.BinaryClone(item)));
            // Clearing the selection lets the same row be tapped again.
            ContactListView.SelectedItem = null;
        }

        async void Indirizzi_Clicked(object sender, EventArgs e)
        {
            // The addresses page gets Item itself, not a clone, so its edits land on this client
            // directly.
            await Navigation.PushAsync(new IndirizziPage(Item));
        }

        public void CleanUp()
        {
            // Pages that are discarded should call this, so the message handlers no longer hold
            // this page.
            RemoveHandler();
        }
    }
}
