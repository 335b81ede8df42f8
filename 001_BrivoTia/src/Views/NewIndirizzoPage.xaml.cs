/*
 * Lets the user fill in a new IndirizzoSpedizione or edit one passed in, with the page bound to
 * itself. On the toolbar click it broadcasts Item through MessagingCenter as "AddIndirizzo" or
 * "EditIndirizzo", then pops the page.
 */
using BrivoTia.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivoTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewIndirizzoPage : ContentPage
    {
        /// <summary>
        /// Only the parameterless constructor sets this to true, so a page built from an existing
        /// address sends "EditIndirizzo".
        /// </summary>
        private bool nuovo;
        public IndirizzoSpedizione Item { get; set; }

        public NewIndirizzoPage()
        {
            InitializeComponent();
            nuovo = true;
            Item = new IndirizzoSpedizione
            {
                Id = Guid.NewGuid().ToString()
            };

            // Binding to the page itself lets the XAML reach the address through the Item
            // property.
            BindingContext = this;
            this.Title = "Nuovo";
            this.AddCommonToolbar();
        }

        public NewIndirizzoPage(IndirizzoSpedizione indirizzo)
        {
            InitializeComponent();

            Item = indirizzo;
            BindingContext = this;
            this.Title = "Modifica indirizzo";
            this.AddCommonToolbar();
        }

        async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            if (!nuovo)
                MessagingCenter.Send<IndirizzoSpedizione>(Item, "EditIndirizzo");
            else
                MessagingCenter.Send<IndirizzoSpedizione>(Item, "AddIndirizzo");
            // The message goes out before the page is popped.
            await Navigation.PopAsync();
        }
    }
}
