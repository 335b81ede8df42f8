using System;
using System.Linq;
using WordPressPCL.Models;
using Xamarin.Forms;

namespace BrivoTia.Views
{
    /// <summary>
    /// Modal list of the shop's media: choosing one raises Picked with it and closes the page;
    /// "Annulla" raises Picked with null.
    /// </summary>
    public class PickMediaPage : ContentPage
    {
        public event EventHandler<MediaItem> Picked;

        readonly ListView _lista;

        public PickMediaPage()
        {
            Title = "Immagini del sito";
            _lista = new ListView { ItemTemplate = new DataTemplate(typeof(TextCell)) };
            _lista.ItemTemplate.SetBinding(TextCell.TextProperty, "Title.Rendered");
            _lista.ItemTemplate.SetBinding(TextCell.DetailProperty, "SourceUrl");
            // ItemSelected also fires when the selection is cleared. The cast then gives null, and
            // subscribers get the same null as on "Annulla".
            _lista.ItemSelected += (s, e) => Scegli(e.SelectedItem as MediaItem);
            var annulla = new Button { Text = "Annulla" };
            annulla.Clicked += (s, e) => Scegli(null);
            Content = new StackLayout { Children = { annulla, _lista } };
        }

        /// <summary>
        /// This runs each time the page appears, so the media list is fetched again whenever the
        /// modal comes back into view.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                _lista.ItemsSource = (await AppManager.GetAllMedia()).ToList();
            }
            catch (Exception ee)
            {
                // On failure the error goes out as an "Error" message and the list keeps its
                // previous items, or stays empty.
                MessagingCenter.Send(ee, "Error");
            }
        }

        async void Scegli(MediaItem item)
        {
            // Subscribers are notified before the pop, while this page is still the top modal.
            Picked?.Invoke(this, item);
            await Navigation.PopModalAsync();
        }
    }
}
