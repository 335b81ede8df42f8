using BrivoTia.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace BrivoTia
{
    public partial class App : Application
    {
        public App()
        {
            // Loads the XAML resources first, because pages built afterwards read them, such as
            // "Accent".
            InitializeComponent();

            // The main page is wrapped in NavigationCleanupPage rather than set directly.
            MainPage = new NavigationCleanupPage(new MainPage());
        }
    }
}
