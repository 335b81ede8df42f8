/*
 * Creates or edits a Fornitore and its list of Contatto entries. The constructor taking a
 * Fornitore edits that instance in place, while the parameterless one builds a new Item with a
 * fresh Guid Id. Contact pages send AddContatto, EditContatto or DeleteContatto, and this page's
 * subscriptions apply those messages to Item.Contatti. Saving publishes the whole Item as
 * AddFornitore or EditFornitore and pops the page, and CleanUp drops the subscriptions.
 */
using BrivoTia.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivoTia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewFornitorePage : ContentPage, BrivoTia.Views.ICleanUp
    {
        /// <summary>
        /// True only when the parameterless constructor built Item; Save_Clicked uses it to pick
        /// which message to send.
        /// </summary>
        bool nuovo;

        public Fornitore Item { get; set; }

        public NewFornitorePage(Fornitore fornitore)
        {
         
            InitializeComponent();

            Item = fornitore;
            // An existing Fornitore with a null or empty Codice also gets the next code.
            if (string.IsNullOrEmpty(Item.Codice))
                Item.Codice = AppManager.Fornitori.GetNextCode();

            // The page is its own binding source, so the XAML resolves Item, Tipologie and
            // CausaleNomi through it.
            BindingContext = this;
            // The picker index is copied back to Item.TipologiaNew only on save.
            tipos.SelectedIndex = Item.TipologiaNew;

            Title = "Modifica";
            this.AddCommonToolbar();

            AddHandler();
        }

        public NewFornitorePage()
        {
           
            InitializeComponent();

            nuovo = true;
            Item = new Fornitore() { Id = Guid.NewGuid().ToString(), Codice = AppManager.Fornitori.GetNextCode() };

            BindingContext = this;

            tipos.SelectedIndex = Item.TipologiaNew;

            Title = "Nuovo";
            this.AddCommonToolbar();
            AddHandler();
        }


        /// <summary>
        /// A new list is built on each read, so changes to it never reach Fornitore.Tipologie.
        /// </summary>
        public List<string> Tipologie => new List<string>(Fornitore.Tipologie);

        /// <summary>
        /// Each RegimeFiscale name is passed through SplitCamelCase, in declaration order.
        /// </summary>
        public List<string> CausaleNomi => Enum.GetNames(typeof(RegimeFiscale)).Select(b => b.SplitCamelCase()).ToList();


        void AddHandler()
        {
            MessagingCenter.Subscribe<Contatto>(this, "EditContatto", (contatto) =>
            {
                // Once the page is off the navigation stack, the handler unsubscribes all three
                // messages, so a popped page stops changing its Item.
                if (!this.Navigation.NavigationStack.Contains(this))
                {
                    RemoveHandler();
                    return;
                }

                var vecchio = Item.Contatti.Where(arg => arg.Id == contatto.Id).FirstOrDefault();

                if (vecchio != null)
                {
                    // Removing and inserting at the same index replaces the contact without moving
                    // its position in the list.
                    var index = Item.Contatti.IndexOf(vecchio);
                    Item.Contatti.RemoveAt(index);
                    Item.Contatti.Insert(index, contatto);
                }
            });

            MessagingCenter.Subscribe<Contatto>(this, "AddContatto", (contatto) =>
            {
                if (!this.Navigation.NavigationStack.Contains(this))
                {
                    RemoveHandler();
                    return;
                }

                Item.Contatti.Add(contatto);
            });

            MessagingCenter.Subscribe<Contatto>(this, "DeleteContatto", (contatto) =>
            {
                if (!this.Navigation.NavigationStack.Contains(this))
                {
                    RemoveHandler();
                    return;
                }


                var vecchio = Item.Contatti.Where(arg => arg.Id == contatto.Id).FirstOrDefault();

                // A contact whose Id is not in the list is ignored.
                if (vecchio != null)
                    Item.Contatti.Remove(vecchio);

            });
        }

        void RemoveHandler()
        {
            MessagingCenter.Unsubscribe<Contatto>(this, "EditContatto");
            MessagingCenter.Unsubscribe<Contatto>(this, "AddContatto");
            MessagingCenter.Unsubscribe<Contatto>(this, "DeleteContatto");
        }

        async void Save_Clicked(object sender, EventArgs e)
        {
            ToolbarItem tb = sender as ToolbarItem;

            // Only the toolbar item whose text is Salva saves; any other sender does nothing.
            if (tb.Text == "Salva")
            {
                Item.TipologiaNew = tipos.SelectedIndex;

                // TipologiaNew is already written at this point, so a rejected save still leaves
                // the new picker index on Item.
                if (Item.IsPersonaFisica && (string.IsNullOrEmpty(Item.CognomePersonaFisica) || string.IsNullOrEmpty(Item.NomePersonaFisica) || string.IsNullOrEmpty(Item.CodiceFiscale)))
                {
                    await DisplayAlert("Persona fisica", "Per le persone fisiche è obbligatorio indicare Nome, Cognome e Codice Fiscale.", "OK");
                    return;
                }

                if (nuovo)
                    MessagingCenter.Send(Item, "AddFornitore");
                else
                    MessagingCenter.Send(Item, "EditFornitore");

                await this.Navigation.PopAsync();
            }
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            var btn = sender as Button;
            var contatto = btn.BindingContext as Contatto;
            if (contatto == null)
                return;

            // On confirmation, the delete goes through the DeleteContatto message that this page
            // subscribes to, instead of editing the list here.
            bool canDelete = await this.DisplayAlert("Eliminazione", "Eliminare l'oggetto selezonato?", "Elimina", "Annulla");
            if (canDelete)
                MessagingCenter.Send<Contatto>(contatto, "DeleteContatto");
        }

        async void Contatto_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Views.NewContattoPage());
        }

        /// <summary>
        /// The contact page edits a clone; the change reaches this page with "EditContatto".
        /// </summary>
        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            if (!(args.SelectedItem is Contatto item))
                return;
            await Navigation.PushAsync(new Views.NewContattoPage(Serializzatore<Contatto>.BinaryClone(item)));
            // Clearing the selection lets the same row open again. It also raises this handler
            // with null, which the type check above returns on.
            ContactListView.SelectedItem = null;
        }

        public void CleanUp()
        {
            RemoveHandler();
        }
    }
}
