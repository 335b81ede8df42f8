/*
 * Form page for creating or editing a Contatto. Saving sends the item through MessagingCenter as
 * "AddContatto" or "EditContatto", then closes the page.
 */
using BrivoTia.Models;
using BrivoTia.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivoTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewContattoPage : ContentPage
    {
        /// <summary>
        /// Set to true only by the parameterless constructor and otherwise left false, so it picks
        /// which message the save handler sends.
        /// </summary>
        bool nuovo;
        public Contatto Item { get; set; }
        public NewContattoPage()
        {
            InitializeComponent();
            nuovo = true;
            // A new contact starts with a fresh GUID string as its Id.
            Item = new Contatto { Id = Guid.NewGuid().ToString() };
            BindingContext = this;
            Title = "Nuovo";
            this.AddCommonToolbar();
        }

        public NewContattoPage(Contatto contatto)
        {
            InitializeComponent();
            Item = contatto;
            BindingContext = this;
            Title = "Modifica";
            this.AddCommonToolbar();
        }

        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            if (nuovo)
                MessagingCenter.Send<Contatto>(Item, "AddContatto");
            else
                MessagingCenter.Send<Contatto>(Item, "EditContatto");
            // Returns to the previous page after the message is sent.
            await Navigation.PopAsync();
        }
    }
}
