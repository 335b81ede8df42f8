/*
 * Shows a product's WooCommerce image list and lets the user remove images or add new ones,
 * editing Item.WooProduct.images in memory. LoadBitmapCollection rebuilds the whole flexLayout
 * from that list, so every remove or add path changes the list first and then calls it to redraw.
 * ToolbarItem_Clicked picks a branch by the tapped item's text. The "Aggiungi" branch offers three
 * sources: a PickMediaPage, a local .jpg uploaded through AppManager.AddMedia, or a typed link
 * passed to AppManager.AddMedia.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Plugin.FilePicker.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BrivoTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewProdottoMedia : ContentPage
    {
        /// <summary>
        /// Product whose WooProduct.images list is edited in place by this page.
        /// </summary>
        public Models.Prodotto Item { get; set; }
        bool nuovo;

        public NewProdottoMedia(Models.Prodotto item)
        {
            // Must run first, because LoadBitmapCollection uses flexLayout and activityIndicator.
            InitializeComponent();
            Item = item;
            LoadBitmapCollection();
            this.Title = "Immagini";
            this.AddCommonToolbar();
        }



        /// <summary>
        /// Clears the layout and adds one tile per image: a 300x300 picture loaded from src, plus a
        /// row holding the name and a delete button.
        /// </summary>
        void LoadBitmapCollection()
        {
            try
            {
                flexLayout.Children.Clear();
                // A null list becomes an empty one, so the add paths can read Count and call Add.
                if (Item.WooProduct.images == null) Item.WooProduct.images = new List<WooCommerceNET.WooCommerce.v3.ProductImage>();
                foreach (WooCommerceNET.WooCommerce.v3.ProductImage filepath in Item.WooProduct.images)
                {



                    Image immagine = new Image
                    {
                        Source = ImageSource.FromUri(new Uri(filepath.src)),
                        WidthRequest = 300,
                        HeightRequest = 300
                    };

                    StackLayout riga = new StackLayout { Orientation = StackOrientation.Horizontal };

                    riga.Children.Add(new Label { Text = filepath.name, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalTextAlignment = TextAlignment.Center });
                    Button elimina = new Button { ImageSource = "delete.png" };
                    // The handler captures this tile's filepath, so confirming removes that entry
                    // from the list.
                    elimina.Clicked += async (mittente, args) =>
                     {

                         if (await this.DisplayAlert("Rimozione immagine", "Rimuovere l'immagine selezionata? Si ricorda che per rendere definitive le modifiche è necessario salvare l'articolo.", "Rimuovi", "Annulla"))
                         {
                             Item.WooProduct.images.Remove(filepath);

                             // The full rebuild drops every tile, including this one and its
                             // handler.
                             LoadBitmapCollection();

                         }

                     };

                    riga.Children.Add(elimina);

                    StackLayout tessera = new StackLayout();
                    tessera.Children.Add(immagine);
                    tessera.Children.Add(riga);
                    flexLayout.Children.Add(tessera);

                }
            }
            catch
            {
                // Any exception, such as new Uri rejecting a malformed src, ends the loop; this
                // label follows whatever tiles were already added.
                flexLayout.Children.Add(new Label { Text = "Cannot access list of bitmap files" });
            }
            flexLayout.ForceLayout();
            // The indicator is stopped whether the rebuild succeeded or failed.
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }




        async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            var tb = sender as ToolbarItem;
            // Matching on the label text means renaming a toolbar item in XAML changes which
            // branch runs.
            if (tb.Text == "Salva")
            {
            }
            else if (tb.Text == "Aggiungi")
            {
                // Any result other than the three option texts, such as Annulla, matches no branch
                // and changes nothing.
                string action = await this.DisplayActionSheet("Aggiungi immagine", "Annulla", null, "Da file", "Dal sitoweb", "Da link");

                if (action == "Dal sitoweb")
                {
                    PickMediaPage picker = new PickMediaPage();
                    picker.Picked += (ee, img) =>
                                    {
                                        if (img == null) return;

                                        // Position is Count before Add, so with 2 images the new
                                        // one gets position 2, its index at the end of the list.
                                        WooCommerceNET.WooCommerce.v3.ProductImage newimg = new WooCommerceNET.WooCommerce.v3.ProductImage { id = img.Id, name = img.Title.Rendered, alt = img.AltText, position = Item.WooProduct.images.Count, src = img.SourceUrl };
                                        Item.WooProduct.images.Add(newimg);
                                        LoadBitmapCollection();
                                    };

                    await this.Navigation.PushModalAsync(picker);
                }
                else if (action == "Da file")
                {
                    // IsBusy is cleared on both the null-media return and the normal path.
                    IsBusy = true;
                    string[] tipi = new string[] { "*.jpg" };
                    FileData file = await Plugin.FilePicker.CrossFilePicker.Current.PickFile(tipi);
                    if (file != null)
                    {
                        var media = await AppManager.AddMedia(file);
                        // A null result from AddMedia ends the branch without touching the list.
                        if (media == null)
                        {
                            IsBusy = false;
                            return;
                        }
                        
                        // Alt text is set to the product name here, whereas the site picker path
                        // uses the media item's own AltText.
                        WooCommerceNET.WooCommerce.v3.ProductImage img = new WooCommerceNET.WooCommerce.v3.ProductImage { alt = Item.WooProduct.name, position = Item.WooProduct.images.Count, src = media.SourceUrl, id = (long)media.Id, name = media.Title.Rendered };
                        Item.WooProduct.images.Add(img);
                        LoadBitmapCollection();
                    }
                    IsBusy = false;
                }

                else if (action == "Da link")
                {
                    var result = await this.DisplayPromptAsync("Carica da link", "Inserisci il link dell'immagine");
                    // A cancelled or empty prompt leaves the list unchanged.
                    if (string.IsNullOrEmpty(result)) return;
                    var media = await AppManager.AddMedia(result);
                    if (media == null) return;

                    WooCommerceNET.WooCommerce.v3.ProductImage img = new WooCommerceNET.WooCommerce.v3.ProductImage { alt = Item.WooProduct.name, position = Item.WooProduct.images.Count, src = media.SourceUrl, id = (long)media.Id, name = media.Title.Rendered };
                    Item.WooProduct.images.Add(img);
                    LoadBitmapCollection();
                }
            }
        }
    }
}
