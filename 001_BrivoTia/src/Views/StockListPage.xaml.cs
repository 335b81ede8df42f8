using BrivoTia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivoTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StockListPage : ContentPage
    {
        public StockListPage()
        {
            // Builds the XAML tree and wires the Clicked and ItemSelected handlers it names.
            InitializeComponent();
        }
    }
}
