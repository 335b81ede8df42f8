/*
 * Builds a tabbed page with one DocUscitaPage tab for each of the Ricevuta, DDT, Fattura and
 * NotaCredito causes, all passed false.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace BrivoTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentiTabPage : TabbedPage
    {
        public DocumentiTabPage()
        {
            InitializeComponent();
            // Tabs show in the order they are added here, after any children that
            // InitializeComponent loads.
            Children.Add(new DocUscitaPage(CausaleDocumentoUscita.Ricevuta, false));
            Children.Add(new DocUscitaPage(CausaleDocumentoUscita.DDT, false));
            Children.Add(new DocUscitaPage(CausaleDocumentoUscita.Fattura, false));
            Children.Add(new DocUscitaPage(CausaleDocumentoUscita.NotaCredito, false));
        }
    }
}
