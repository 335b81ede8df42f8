/*
 * Drives the app's pages through the shared fixture to check outgoing documents: turning an unload
 * into a numbered DDT, reopening and saving again, lists per causale, choosing a carrier,
 * deleting, a receipt whose printer cannot be reached, VAT totals, and mail sent to the backend's
 * SMTP port. Pages are reached by taps from the main page, items are added by messages and waited
 * on, and action sheets are answered from the fixture's Choices. The fixture's Errors and
 * Loop.Errors are counted before and after an action, so a test checks only what that action
 * caused.
 */
using System;
using System.IO;
using System.Linq;
using BrivoTia.Models;
using BrivoTia.Models.Documenti;
using BrivoTia.Views;
using Xamarin.Forms;
using Xunit;
using static BrivoTia.Tests.AppFixture;

namespace BrivoTia.Tests
{
    /// <summary>
    /// Unloads, the outgoing documents they turn into, and mail.
    /// </summary>
    public class DocumentTests : AppTest
    {
        public DocumentTests(AppFixture app) : base(app) { }

        /// <summary>
        /// Each call gives a VAT code with a new Id; Codice is the percentage as text, such as
        /// "22".
        /// </summary>
        private static CodiceIVA Iva(decimal percentuale) => new CodiceIVA { Id = Guid.NewGuid().ToString(), Codice = percentuale.ToString(), PercentualeIVA = percentuale };

        private static Lotto Lotto(string articolo, string codice)
        {
            // Builds an imported lot of five pieces; ImportCode drops the first five characters,
            // so "2099.00777" gives "00777" and a shorter code would throw.
            var lotto = new Lotto { Id = Guid.NewGuid().ToString(), CodiceArticolo = articolo, DataCreazione = DateTime.Today, Quanto = 5, Colli = 5, BarCode = codice, ImportCode = codice.Substring(5), IsImported = true, CodiceIVA = Iva(22) };
            SendAndWait(lotto, "AddLotto");
            // The unload test types this lot's code right after, so the loop runs until the
            // warehouse list has a stock row for it.
            Assert.True(Loop.RunUntil(() => AppManager.Magazzino.Items.Any(s => s.Lotto.Id == lotto.Id)));
            return lotto;
        }

        [Fact]
        public void AnUnloadBecomesANumberedDdtAndTheNextUnloadStartsAnew()
        {
            Loop.Attach();
            var cliente = new Cliente { Id = Guid.NewGuid().ToString(), Codice = AppManager.Clienti.GetNextCode(), Nome = "Bar Sport" };
            SendAndWait(cliente, "AddCliente");
            var lotto = Lotto("SCARICO", "2099.00777");
            int numero = AppManager.DDTUscita.GetNextNumeroDocumento(CausaleDocumentoUscita.DDT, DateTime.Today.Year);

            // Clearing the shared weighing makes the unload page start a new one.
            AppManager.Pesata = null;
            var page = App.Open<ScaricoPage>("Scarico");
            page.Pesata.IdCliente = cliente.Id;
            int entry = 0;
            // The counter rises for each entry the search reaches, so this picks the second
            // NovaReturnEntry in tree order; typing the lot code there adds the lot to the
            // weighing.
            Find<Util.NovaReturnEntry>(page, e => entry++ == 1).Text = lotto.Codice;
            Assert.Single(page.Pesata.Lotti);
            // The unload reaches the warehouse row asynchronously, so the loop runs until the row
            // shows exactly one.
            Assert.True(Loop.RunUntil(() => AppManager.Magazzino.Items.Single(s => s.Lotto.Id == lotto.Id).Scarichi.Count == 1));

            // This answer is taken by the action sheet that Salva opens on the unload page.
            Choices.Enqueue("DDT");
            App.Tap("Salva");
            var documento = Assert.IsType<NewDocUscitaPage>(App.Current);
            // The new document already carries the next free DDT number of the year before it is
            // saved.
            Assert.Equal(numero, documento.Item.Numero);
            // The second Salva is on the document page and saves it, ending with PostAddDocUscita.
            WaitFor<DocumentoUscita>("PostAddDocUscita", () => App.Tap("Salva"));
            Assert.Contains(documento.Item, AppManager.DDTUscita.ItemsFiltered[(int)CausaleDocumentoUscita.DDT]);
            // Saving the DDT moves the year's next DDT number up by one.
            Assert.Equal(numero + 1, AppManager.DDTUscita.GetNextNumeroDocumento(CausaleDocumentoUscita.DDT, DateTime.Today.Year));
            Assert.Equal(cliente.Id, Wait(AppManager.DDTUscita.GetItemAsync(documento.Item.Id)).Cliente.Id);

            var pesata = page.Pesata;
            // The weighing is linked to the document by id, and opening Scarico again gives a
            // different weighing with no lots.
            Assert.Equal(documento.Item.Id, pesata.IdDocumento);
            Assert.NotSame(pesata, App.Open<ScaricoPage>("Scarico").Pesata);
            Assert.Empty(AppManager.Pesata.Lotti);
        }

        [Fact]
        public void ASavedDocumentKeepsItsNumberWhenOpenedAndSavedAgain()
        {
            Loop.Attach();
            var doc = new DocumentoUscita { Id = Guid.NewGuid().ToString(), Causale = CausaleDocumentoUscita.DDT, Data = DateTime.Today,
                Cliente = new Cliente { Id = Guid.NewGuid().ToString(), Nome = "Edicola Centrale" } };
            doc.Numero = AppManager.DDTUscita.GetNextNumeroDocumento(doc.Causale, doc.Data.Year);
            WaitFor<DocumentoUscita>("PostAddDocUscita", () => AppManager.DDTUscita.SalvaDocumento(doc));

            var tabs = (TabbedPage)App.Open<DocUscitaPage>("Documenti").Parent;
            // Selecting an item in the second tab's list opens the edit page; navigation is
            // asynchronous, so the loop runs until it shows.
            tabs.CurrentPage = tabs.Children[1];
            Find<ListView>(App.Current, l => true).SelectedItem = doc;
            Assert.True(Loop.RunUntil(() => App.Current is NewDocUscitaPage));
            Assert.Equal(doc.Id, Assert.IsType<NewDocUscitaPage>(App.Current).Item.Id);
            // Saving an existing document sends PostEditDocUscita and must keep the number it had.
            WaitFor<DocumentoUscita>("PostEditDocUscita", () => App.Tap("Salva"));
            Assert.Equal(doc.Numero, Wait(AppManager.DDTUscita.GetItemAsync(doc.Id)).Numero);
        }

        [Fact]
        public void DocumentsAreListedByCausaleShippedAndDeleted()
        {
            Loop.Attach();
            var vettore = new Vettore { Id = Guid.NewGuid().ToString(), Nome = "Corriere Rapido" };
            SendAndWait(vettore, "AddVettore");
            var doc = new DocumentoUscita { Id = Guid.NewGuid().ToString(), Causale = CausaleDocumentoUscita.Fattura, Data = DateTime.Today,
                Cliente = new Cliente { Id = Guid.NewGuid().ToString(), Nome = "Hotel Lago" } };
            doc.Numero = AppManager.DDTUscita.GetNextNumeroDocumento(doc.Causale, doc.Data.Year);
            WaitFor<DocumentoUscita>("PostAddDocUscita", () => AppManager.DDTUscita.SalvaDocumento(doc));

            var tabs = (TabbedPage)App.Open<DocUscitaPage>("Documenti").Parent;
            // The third tab is expected to be the Fattura list holding the saved invoice.
            tabs.CurrentPage = tabs.Children[2];
            var fatture = Assert.IsType<DocUscitaPage>(App.Current);
            Assert.Contains(doc, Find<ListView>(fatture, l => true).ItemsSource.Cast<DocumentoUscita>());

            doc.DatiSpedizione.Trasporto = Trasporto.Vettore;
            var scheda = new NewDocUscitaTabbedPage(doc);
            App.Application.MainPage.Navigation.PushAsync(scheda);
            scheda.CurrentPage = scheda.Children[1];
            var spedizione = Assert.IsType<NewDocUscitaSpedizionePage>(App.Current);
            // The counter picks the second button labelled Cerca on the shipping page.
            int cerca = 0;
            ((IButtonController)Find<Button>(spedizione, b => b.Text == "Cerca" && cerca++ == 1)).SendClicked();
            // Choosing the carrier in the list is expected to return to the shipping page, as the
            // next assertion checks.
            Find<ListView>(App.Current, l => true).SelectedItem = vettore;
            Assert.Same(spedizione, App.Current);
            WaitFor<DocumentoUscita>("PostEditDocUscita", () => App.Tap("Salva"));
            Assert.Equal("Corriere Rapido", Wait(AppManager.DDTUscita.GetItemAsync(doc.Id)).DatiSpedizione.Vettore.Nome);

            // Row builds a row from the list's template with doc as its binding context, so the
            // delete button, found by its image file, acts on that document.
            var elimina = Find<Button>(Row(fatture, doc), b => (b.ImageSource as FileImageSource)?.File == "delete.png");
            WaitFor<DocumentoUscita>("PostDeleteDocUscita", () => ((IButtonController)elimina).SendClicked());
            // A deleted document leaves both the Fattura list and the store.
            Assert.DoesNotContain(doc, AppManager.DDTUscita.ItemsFiltered[(int)CausaleDocumentoUscita.Fattura]);
            Assert.Null(Wait(AppManager.DDTUscita.GetItemAsync(doc.Id)));

            var merce = new DocumentoUscita { Id = Guid.NewGuid().ToString(), Causale = CausaleDocumentoUscita.Fattura, Data = DateTime.Today, Cliente = new Cliente { Nome = "Hotel Monte" } };
            merce.Numero = AppManager.DDTUscita.GetNextNumeroDocumento(merce.Causale, merce.Data.Year);
            WaitFor<DocumentoUscita>("PostAddDocUscita", () => AppManager.DDTUscita.SalvaDocumento(merce));
            // On a page made with true as its second argument, typing a search and clearing it
            // must still leave out the invoice just saved.
            var servizi = new DocUscitaPage(CausaleDocumentoUscita.Fattura, true);
            App.Application.MainPage.Navigation.PushAsync(servizi);
            Find<SearchBar>(servizi, b => true).Text = "hotel";
            Find<SearchBar>(servizi, b => true).Text = "";
            Assert.DoesNotContain(merce, Find<ListView>(servizi, l => true).ItemsSource.Cast<DocumentoUscita>());
        }

        [Fact]
        public void AReceiptThatCannotReachThePrinterIsReportedAndLeftToDo()
        {
            Loop.Attach();
            // The printer address is set to loopback, where the test expects the connection to
            // fail with a SocketException.
            AppManager.Impostazioni.SalvaImpostazione("PRINTER_IP", "127.0.0.1");
            var doc = new DocumentoUscita { Id = Guid.NewGuid().ToString(), Causale = CausaleDocumentoUscita.Ricevuta, Data = DateTime.Today,
                Cliente = new Cliente { Id = Guid.NewGuid().ToString(), Nome = "Banco" } };
            doc.Numero = AppManager.DDTUscita.GetNextNumeroDocumento(doc.Causale, doc.Data.Year);
            WaitFor<DocumentoUscita>("PostAddDocUscita", () => AppManager.DDTUscita.SalvaDocumento(doc));

            var ricevute = App.Open<DocUscitaPage>("Documenti");
            // Counts taken before the tap, so only errors raised by this tap are checked.
            int errori = Errors.Count, eccezioni = Loop.Errors.Count;
            ((IButtonController)Find<Button>(Row(ricevute, doc), b => (b.ImageSource as FileImageSource)?.File == "scontrino.png")).SendClicked();
            Assert.True(Loop.RunUntil(() => Errors.Count > errori));
            Assert.IsType<System.Net.Sockets.SocketException>(Errors.Last());
            // The printer's refusal is this test's own, not a fault for the tests that follow.
            Errors.RemoveRange(errori, Errors.Count - errori);
            // The failure must come only as an "Error" message, not as an exception the loop
            // caught, and the receipt stays marked as not done.
            Assert.Equal(eccezioni, Loop.Errors.Count);
            Assert.False(doc.ScontrinoFatto);
        }

        [Fact]
        public void ALineThatNoWeighingHoldsOpensNoWeighing()
        {
            Loop.Attach();
            var doc = new DocumentoUscita { Id = Guid.NewGuid().ToString(), Causale = CausaleDocumentoUscita.DDT, Data = DateTime.Today, Cliente = new Cliente { Nome = "Bar Sole" } };
            // The line's lot is a new one that no weighing holds.
            doc.LottiOrdinati.Add(new LottoOrdinato { Id = Guid.NewGuid().ToString(), Lotto = new Lotto { Id = Guid.NewGuid().ToString(), CodiceIVA = Iva(22) }, NumeroColli = 1 });
            var page = new NewDocUscitaPage(doc);
            App.Application.MainPage.Navigation.PushAsync(page);
            Assert.Same(page, App.Current);
            int eccezioni = Loop.Errors.Count;
            // Selecting that line must neither navigate away nor let an exception reach the loop.
            Find<ListView>(page, l => true).SelectedItem = doc.LottiOrdinati[0];
            Assert.Same(page, App.Current);
            Assert.Equal(eccezioni, Loop.Errors.Count);
        }

        [Fact]
        public void TotalsAndVatSummaryComeFromTheLines()
        {
            // Pure calculation on the document, so no loop attach is needed.
            var doc = new DocumentoUscita { Causale = CausaleDocumentoUscita.Fattura, Data = new DateTime(2026, 3, 1), Cliente = new Cliente() };
            doc.LottiOrdinati.Add(new LottoOrdinato { Lotto = new Lotto { CodiceIVA = Iva(22) }, NumeroColli = 2, Prezzo = 12.20m });
            doc.LottiOrdinati.Add(new LottoOrdinato { Lotto = new Lotto { CodiceIVA = Iva(4) }, NumeroColli = 1, Prezzo = 10.40m });

            var riepilogo = doc.GetDettaglioIVA();
            // Prices include VAT: 2 × 12.20 = 24.40 at 22% splits into 20.00 taxable and 4.40 VAT,
            // 10.40 at 4% into 10.00 and 0.40, giving 30.00 + 4.80 = 34.80.
            Assert.Equal(new[] { (22m, 20.00m, 4.40m), (4m, 10.00m, 0.40m) }, riepilogo.Select(r => (r.Percentuale, r.Imponibile, r.IVA)));
            Assert.Equal(30.00m, doc.Imponibile);
            Assert.Equal(4.80m, doc.IVA);
            Assert.Equal(34.80m, doc.Totale);
        }

        [Fact]
        public void MailGoesOutThroughTheConfiguredServerWithItsAttachment()
        {
            Loop.Attach();
            var imp = AppManager.Impostazioni;
            // Mail goes to the backend's SMTP listener on loopback with SSL off; RunUntilIdle lets
            // these saves land before sending.
            imp.SalvaImpostazione("SMTP", "127.0.0.1");
            imp.SalvaImpostazione("SMTP_PORT", App.SmtpPort);
            imp.SalvaImpostazione("USA_SSL", false);
            imp.SalvaImpostazione("EMAIL", "negozio@bottega.example");
            imp.SalvaImpostazione("MAILPWD", "segreta");
            imp.SalvaImpostazione("FIRMA", "Bottega Nova");
            Loop.RunUntilIdle();

            // The attachment sits in the test data folder, which the fixture deletes on dispose.
            var allegato = Path.Combine(App.DataDir, "DDT 1.pdf");
            File.WriteAllText(allegato, "%PDF-1.4 documento");
            var page = new MailPage(allegato, new Contatto { Email = "cliente@esempio.example" });
            App.Application.MainPage.Navigation.PushAsync(page);
            App.Tap("Invia Configurato");
            // If the alert never comes, the failure message lists the app's errors.
            Assert.True(Loop.RunUntil(() => Alerts.Contains("Invio posta elettronica: Il messaggio di posta è stato inviato al server!")), string.Join("\n", Errors));
            Assert.Empty(Errors.Where(e => e is MailKit.CommandException || e is System.Net.Sockets.SocketException));

            var cartella = Path.Combine(App.DataDir, "backend", "mail");
            // The backend writes each message it receives as a file in backend/mail, and exactly
            // one is expected.
            var messaggio = MimeKit.MimeMessage.Load(Directory.GetFiles(cartella).Single());
            Assert.Equal("cliente@esempio.example", messaggio.To.Mailboxes.Single().Address);
            Assert.Equal("Invio Documenti", messaggio.Subject);
            Assert.Contains("Bottega Nova", messaggio.TextBody);
            Assert.Equal("DDT 1.pdf", ((MimeKit.MimePart)messaggio.Attachments.Single()).FileName);

            int errori = Errors.Count;
            // An invalid recipient is refused with an error message, and the mail folder still
            // holds only the one earlier file.
            page.Destinatari = "non-un-indirizzo";
            App.Tap("Invia Configurato");
            Assert.True(Loop.RunUntil(() => Errors.Count > errori));
            Assert.Equal("Indirizzo mail del destinantario non valido!", Errors.Skip(errori).Single().Message);
            Assert.Single(Directory.GetFiles(cartella));
        }
    }
}
