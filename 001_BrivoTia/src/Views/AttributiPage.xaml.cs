/*
 * Code-behind for a page whose layout comes entirely from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivoTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttributiPage : ContentPage
    {
        public AttributiPage()
        {
            // Creates the XAML-declared elements, which do not exist before this call.
            InitializeComponent();
        }
    }
}
