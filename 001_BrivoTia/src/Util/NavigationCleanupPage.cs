/*
 * A NavigationPage that takes its bar colour from the app's Primary resource. Whenever a page is
 * popped, it calls CleanUp on that page if the page implements ICleanUp. If the popped page is
 * instead a TabbedPage, it calls CleanUp on each child that implements ICleanUp.
 */
using BrivoTia.Views;
using Xamarin.Forms;

namespace BrivoTia.Util
{
    public class NavigationCleanupPage : NavigationPage
    {
        public NavigationCleanupPage (Page content)
            : base(content)
        {
            Init();

            BarBackgroundColor = (Color)App.Current.Resources["Primary"];
            BarTextColor = Color.White;

        }
        void Init()
        {
            Popped += (sender, e) => 
            {
                if (e.Page is ICleanUp cleanable)
                    cleanable.CleanUp();
                else if (e.Page is TabbedPage tabs)
                {
                    foreach (Page subPage in tabs.Children)
                    {
                        if (subPage is ICleanUp cleanable2)
                            cleanable2.CleanUp();
                    }
                }
              
            };
        }
    }
}
