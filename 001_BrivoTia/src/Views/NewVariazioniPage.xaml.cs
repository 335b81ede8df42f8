/*
 * Lets the user attach, replace or remove an image on each variation of a product. The constructor
 * sorts the product's variations and binds the page to itself, so the XAML reaches the data
 * through Item. Each row's buttons carry their Variation as binding context. The add handler takes
 * the image from a media picker, an uploaded local file or an uploaded link, and the remove
 * handler clears it after confirmation. After a change, both handlers reset BindingContext so the
 * list redraws.
 */
using BrivoTia.Models;
using System;
using WooCommerceNET.WooCommerce.v3;
using WordPressPCL.Models;
using Xamarin.Forms;

namespace BrivoTia.Views
{
    public partial class NewVariazioniPage : ContentPage
    {
        public Prodotto Item { get; set; }
        public NewVariazioniPage(Prodotto item)
        {
            InitializeComponent();
            // A null or empty list is left alone. Sort reorders the list in place, so the caller's
            // Prodotto gets the new order as well.
            if (item.Variazioni != null && item.Variazioni.Count > 0)
            {
                item.Variazioni.Sort(ViewModels.ProdottiViewModel.Comparatore);
            }
            Item = item;


            // With the page as its own context, every XAML binding path starts from this page, for
            // example Item.Variazioni.
            BindingContext = this;

            Title = "Gestione variazioni";
            this.AddCommonToolbar();
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            // Only a button whose binding context is a Variation does anything, so it always acts
            // on the row that was tapped.
            if (button.BindingContext is Variation variazione)
            {
                // Choosing "Annulla" matches none of the branches, so only the binding reset at
                // the end runs.
                var action = await DisplayActionSheet("Aggiungi immagine", "Annulla", null, "Da file", "Dal sitoweb", "Da link");

                if (action == "Dal sitoweb")
                {
                    PickMediaPage picker = new PickMediaPage();
                    // The handler runs only when the picker raises Picked. Pushing the modal page
                    // does not wait for a choice, so the handler resets the bindings itself once
                    // the image is set.
                    picker.Picked += (ee, img) =>
                      {
                          if (img != null)
                          {
                              // This runs on the captured variazione when Picked fires, which can
                              // be after Button_Clicked has returned.
                              variazione.image = new VariationImage()
                              {
                                  id = img.Id,
                                  name = img.Title.Rendered,
                                  alt = img.AltText,
                                  src = img.SourceUrl
                              };
                              BindingContext = null;
                              BindingContext = this;
                          }
                      };
                    await Navigation.PushModalAsync(picker);
                }
                else if (action == "Da file")
                {
                    var files = new[]
                {
                    "*.jpg"
                };
                    var file = await Plugin.FilePicker.CrossFilePicker.Current.PickFile(files);
                    if (file != null)
                    {
                        // If AddMedia returns null, the method exits before the binding reset and
                        // the variation keeps its old image.
                        var media = await AppManager.AddMedia(file);
                        if (media == null)
                            return;
                        // The alt text is the product name, not taken from the media item as in
                        // the picker branch.
                        variazione.image = new VariationImage()
                        {
                            alt = Item.WooProduct.name,
                            src = media.SourceUrl,
                            id = media.Id,
                            name = media.Title.Rendered
                        };
                    }
                    IsBusy = false;
                }
                else if (action == "Da link")
                {
                    string link = await DisplayPromptAsync("Carica da link", "Inserisci il link dell'immagine", "OK", "Annulla");
                    // A cancelled or blank prompt ends the method with nothing changed.
                    if (string.IsNullOrEmpty(link))
                        return;
                    var media = await AppManager.AddMedia(link);
                    if (media == null)
                        return;
                    variazione.image = new VariationImage()
                    {
                        alt = Item.WooProduct.name,
                        src = media.SourceUrl,
                        id = media.Id,
                        name = media.Title.Rendered
                    };
                }
                // Resetting the binding context to null and back forces every row to re-read its
                // bindings. This is needed because assigning variazione.image may not raise a change
                // notification, so without the reset the picture would stay stale.
                BindingContext = null;
                BindingContext = this;
            }
        }

        private async void Button_Clicked_1(object sender, EventArgs e)
        {
            var button = sender as Button;
            if (button.BindingContext is Variation variazione)
            {
                var result = await DisplayAlert("Rimozione immagine", "Rimuovere l'immagine", "Rimuovi", "Annulla");
                if (result)
                {
                    // Only the in-memory variation changes, because this handler sends nothing
                    // elsewhere.
                    variazione.image = null;
                    BindingContext = null;
                    BindingContext = this;
                }
            }
        }
    }
}
