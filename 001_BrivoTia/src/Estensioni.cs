/*
 * Builds a waiting overlay: a translucent grey layer covering the whole area, with a centred box
 * holding the given text above a running activity indicator.
 */
using Xamarin.Forms;

namespace BrivoTia
{
    static class Estensioni
    {
        internal static AbsoluteLayout CreateAwaiter(string testo)
        {
            AbsoluteLayout overlay = new AbsoluteLayout();
            ActivityIndicator aiAwaiter = new ActivityIndicator
            {
                IsVisible = true,
                IsRunning = true,
            };

            // Alpha 160 of 255 lets the page show through; added first, this layer sits beneath
            // the message box.
            BoxView layoutAwaiterBackground = new BoxView
            {
                BackgroundColor = Color.FromRgba(200, 200, 200, 160),
                IsVisible = true,
            };
            AbsoluteLayout.SetLayoutBounds(layoutAwaiterBackground, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(layoutAwaiterBackground, AbsoluteLayoutFlags.All);

            StackLayout layoutAwaiter = new StackLayout { Orientation = StackOrientation.Vertical };
            layoutAwaiter.Children.Add(new Label { Text = testo, HorizontalTextAlignment = TextAlignment.Center });
            layoutAwaiter.Children.Add(aiAwaiter);
            // All values are proportional: the box is centred horizontally, slightly above the
            // middle, 40 percent wide and 15 percent high.
            AbsoluteLayout.SetLayoutBounds(layoutAwaiter, new Rectangle(0.5, 0.45, 0.40, 0.15));
            AbsoluteLayout.SetLayoutFlags(layoutAwaiter, AbsoluteLayoutFlags.All);

            overlay.Children.Add(layoutAwaiterBackground);
            overlay.Children.Add(layoutAwaiter);

            return overlay;
        }
    }
}
