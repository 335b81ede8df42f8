/*
 * Checks that the app's pages open and render without adding to Loop.Errors. One theory taps each
 * main-page button by its label and expects a page of the paired type. One fact builds every page
 * from small in-memory models and sends each one through appearing, an idle run and disappearing.
 * Both tests read Loop.Errors.Count first and compare it at the end, so any error recorded during
 * the run fails them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrivoTia.Models;
using BrivoTia.Models.Documenti;
using BrivoTia.Util;
using BrivoTia.Views;
using ConsoleHost;
using WooCommerceNET.WooCommerce.v3;
using Xamarin.Forms;
using Xunit;

namespace BrivoTia.Tests
{
    public class PageTests : AppTest
    {
        public PageTests(AppFixture app) : base(app) { }

        [Theory]
        [InlineData("Articoli", typeof(ProdottiPage))]
        [InlineData("Fornitori", typeof(FornitoriPage))]
        [InlineData("Clienti", typeof(ClientiPage))]
        [InlineData("Vettori", typeof(VettoriPage))]
        [InlineData("Magazzino", typeof(MagazzinoPage))]
        [InlineData("Carico", typeof(NewLotto))]
        [InlineData("Scarico", typeof(ScaricoPage))]
        [InlineData("Reso", typeof(ResoPage))]
        [InlineData("Documenti", typeof(DocUscitaPage))]
        [InlineData("Ordini e-commerce", typeof(OrdiniPage))]
        [InlineData("Codici IVA", typeof(CodIVAPage))]
        [InlineData("Attributi", typeof(AttributiPage))]
        [InlineData("Impostazioni", typeof(ImpostazioniPage))]
        public void EachMainPageButtonOpensItsPage(string button, Type page)
        {
            Loop.Attach();
            // The count is read before the tap, so the last assertion fails only on errors added
            // while this page opens.
            int errors = Loop.Errors.Count;
            // App.Open is asked only for the base Page type. IsType then checks the exact type, so
            // a subclass of the expected page would also fail.
            Assert.IsType(page, App.Open<Page>(button));
            Assert.Equal(errors, Loop.Errors.Count);
        }

        [Fact]
        public void EveryPageCanBeConstructedWithAModel()
        {
            Loop.Attach();
            int errors = Loop.Errors.Count;
            // Each model gets a fresh GUID id and only the fields the constructors below use.
            var prodotto = new Prodotto { Id = Guid.NewGuid().ToString(), Codice = "P1", Nome = "Maglia" };
            var cliente = new Cliente { Id = Guid.NewGuid().ToString(), Nome = "Bianchi" };
            var lotto = new Lotto { Id = Guid.NewGuid().ToString(), CodiceArticolo = "P1", DataCreazione = DateTime.Today };
            var stock = new Stock { Id = Guid.NewGuid().ToString(), Lotto = lotto };
            var doc = new DocumentoUscita { Id = Guid.NewGuid().ToString(), Cliente = cliente, Causale = CausaleDocumentoUscita.DDT, Data = DateTime.Today };
            var pesata = new Pesata { Id = Guid.NewGuid().ToString(), Data = DateTime.Today };

            // The list holds factories rather than pages, so each constructor runs in turn inside
            // the loop below and not while the list is built.
            var pages = new List<Func<Page>>
            {
                () => new AttributiPage(), () => new ClientiPage(), () => new CodIVAPage(), () => new DocUscitaPage(),
                () => new DocumentiTabPage(), () => new EditProdotto(prodotto), () => new EditStock(stock), () => new FornitoriPage(),
                () => new ImpostazioniPage(), () => new IndirizziPage(cliente), () => new MagazzinoPage(), () => new MailPage("doc.pdf", new Contatto()),
                () => new NewClientePage(cliente), () => new NewCodiceIvaPage(new CodiceIVA()), () => new NewContattoPage(new Contatto()),
                () => new NewDocUscitaPage(doc), () => new NewDocUscitaSpedizionePage(doc), () => new NewDocUscitaTabbedPage(doc),
                () => new NewFornitorePage(new Fornitore()), () => new NewIndirizzoPage(new IndirizzoSpedizione()), () => new NewLotto(lotto),
                () => new NewProdottoMedia(prodotto), () => new NewProdottoPage(prodotto), () => new NewVariazioniPage(prodotto),
                () => new NewVettorePage(new Vettore()), () => new OrdiniPage(), () => new PickMediaPage(), () => new ProdottiPage(),
                () => new ResoPage(), () => new ScaricoPage(pesata), () => new StockListPage(new GruppoLotti { stock }),
                () => new StockSearchPage(new List<Stock> { stock }), () => new VettoriPage(),
            };
            foreach (var create in pages)
            {
                var page = create();
                page.SendAppearing();
                // Work that the page starts on appearing gets a chance to run before the page is
                // dismissed.
                Loop.RunUntilIdle(100);
                page.SendDisappearing();
            }
            // One comparison covers every page, so a failure shows that some page raised an error
            // but not which one.
            Assert.Equal(errors, Loop.Errors.Count);
        }
    }
}
