/*
 * Lets the user create a new CodiceIVA or edit an existing one, with the page as its own binding
 * context. On "Salva" it checks that Codice is filled in, uppercases it, and sends the item
 * through MessagingCenter as "AddCodIva" or "EditCodIva" before closing the page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrivoTia.Models;

namespace BrivoTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewCodiceIvaPage : ContentPage
    {

        /// <summary>
        /// Set only by the parameterless constructor, and picks which message Save sends.
        /// </summary>
        bool nuovo;
        public CodiceIVA Item { get; set; }
        public NewCodiceIvaPage(CodiceIVA codice)
        {
            InitializeComponent();
            Item = codice;
            this.BindingContext = this;
            Title = "Modifica codice";
            this.AddCommonToolbar();
        }
        public NewCodiceIvaPage()
        {
            InitializeComponent();
            // A new item gets a fresh GUID string as its Id.
            Item = new CodiceIVA { Id = Guid.NewGuid().ToString() };
            this.BindingContext = this;
            nuovo = true;
            Title = "Nuovo codice";
            this.AddCommonToolbar();
        }
        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            var tb = sender as ToolbarItem;
            // Toolbar items with any other text do nothing here.
            if (tb.Text == "Salva")
            {
                string msg = "";
                if (string.IsNullOrEmpty(Item.Codice))
                    msg = "Inserire il codice";
                if (msg != "")
                {
                    await DisplayAlert(" Inserimento dati", msg, "Ok");
                    return;
                }
                // In edit mode this changes the caller's own instance, because Item is the object
                // passed to the constructor.
                Item.Codice = Item.Codice.ToUpper();
                if (nuovo)
                    MessagingCenter.Send(Item, "AddCodIva");
                else
                    MessagingCenter.Send(Item, "EditCodIva");
                await Navigation.PopAsync();
            }

        }
    }
}
