/*
 * Builds a two-tab page for creating or editing an outgoing document, giving the same
 * DocumentoUscita instance to both the general tab and the shipping tab. The new-document
 * constructor fills defaults and takes the next number from AppManager.DDTUscita. The edit
 * constructor uses the given item unchanged. On iOS each tab is wrapped in a
 * NavigationCleanupPage.
 */
using BrivoTia.Models;
using BrivoTia.Models.Documenti;
using BrivoTia.Util;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivoTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewDocUscitaTabbedPage : TabbedPage
    {
        Page genPage, imbResiPage, imbPage, pagPage;
        Page spedPage = null;

        public NewDocUscitaTabbedPage(CausaleDocumentoUscita causale = CausaleDocumentoUscita.DDT)
        {
            InitializeComponent();

            var item = new DocumentoUscita
            {
                Id = Guid.NewGuid().ToString(),
                Data = DateTime.Now,
                Causale = causale,
                DataCreazione = DateTime.Now
            };

            // Only Fattura, DDT and Ricevuta get 0.15 as accessory cost; other causes keep the
            // model's default.
            if (causale == CausaleDocumentoUscita.Fattura || causale == CausaleDocumentoUscita.DDT || causale == CausaleDocumentoUscita.Ricevuta)
                item.CostiAccessori = 0.15M;

            // Runs after Causale and Data are set because the number depends on both, for example
            // the cause plus the current year.
            item.Numero = AppManager.DDTUscita.GetNextNumeroDocumento(item.Causale, item.Data.Year);
            item.Nuovo = true;

            if (causale == CausaleDocumentoUscita.DDT)
            {
                item.DatiSpedizione.Trasporto = Trasporto.Cedente;
            }

            // iOS wraps each tab in NavigationCleanupPage, while other platforms add the pages
            // directly.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    genPage = new NavigationCleanupPage(new NewDocUscitaPage(item));
                    spedPage = new NavigationCleanupPage(new NewDocUscitaSpedizionePage(item));
                    break;
                default:
                    genPage = new NewDocUscitaPage(item);
                    spedPage = new NewDocUscitaSpedizionePage(item);
                    break;
            }

            // The order of adding sets the tab order: general first, then shipping.
            Children.Add(genPage);
            Children.Add(spedPage);

            Title = "Nuovo Documento in uscita";
        }

        /// <summary>
        /// Editing applies no defaults and no new number; the document keeps its existing values.
        /// </summary>
        public NewDocUscitaTabbedPage(DocumentoUscita item)
        {
            InitializeComponent();

            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    genPage = new NavigationCleanupPage(new NewDocUscitaPage(item));
                    spedPage = new NavigationCleanupPage(new NewDocUscitaSpedizionePage(item));
                    break;
                default:
                    genPage = new NewDocUscitaPage(item);
                    spedPage = new NewDocUscitaSpedizionePage(item);
                    break;
            }

            Children.Add(genPage);
            Children.Add(spedPage);

            Title = "Modifica Documento in uscita";
        }

    }
}
