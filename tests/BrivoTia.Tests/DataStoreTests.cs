/*
 * Exercises the view models' data stores through the shared app: items are added, edited and
 * deleted by sending messages, and persistence is proven by loading a newly made view model back
 * from storage. Each test attaches the loop first, then waits with SendAndWait, Wait or RunUntil,
 * since store work completes as the loop runs on the test's thread. View models made here are
 * detached after loading so they do not also act on later Add, Edit and Delete messages meant for
 * the app's own view models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrivoTia.Models;
using BrivoTia.Models.Documenti;
using BrivoTia.ViewModels;
using Xunit;
using static BrivoTia.Tests.AppFixture;

namespace BrivoTia.Tests
{
    public class DataStoreTests : AppTest
    {
        public DataStoreTests(AppFixture app) : base(app) { }

        [Fact]
        public void SupplierIsStoredReadBackEditedAndDeleted()
        {
            Loop.Attach();
            var f = new Fornitore { Id = Guid.NewGuid().ToString(), Codice = AppManager.Fornitori.GetNextCode(), Nome = "Ortofrutta Rossi" };
            // SendAndWait returns once PostAddFornitore arrives for this same object, so Items
            // already holds it here.
            SendAndWait(f, "AddFornitore");
            Assert.Contains(f, AppManager.Fornitori.Items);

            var fresh = new FornitoreViewModel();
            // InitAsync(true) reads the suppliers back from storage, so finding the supplier with
            // the same NumCode proves the add was persisted.
            fresh.InitAsync(true);
            Assert.True(Loop.RunUntil(() => fresh.LoadComplete));
            var loaded = fresh.Items.Single(o => o.Id == f.Id);
            Assert.Equal("Ortofrutta Rossi", loaded.Nome);
            Assert.Equal(f.NumCode, loaded.NumCode);
            // Without this the fresh view model would also handle the EditFornitore and
            // DeleteFornitore messages sent below.
            Detach<Fornitore>(fresh, "Fornitore");

            f.Nome = "Rossi srl";
            SendAndWait(f, "EditFornitore");
            // GetItemAsync goes through Wait because its task completes only while the loop runs
            // on this thread.
            Assert.Equal("Rossi srl", Wait(AppManager.Fornitori.GetItemAsync(f.Id)).Nome);

            SendAndWait(f, "DeleteFornitore");
            Assert.DoesNotContain(f, AppManager.Fornitori.Items);
            // After a delete, the lookup by id is expected to give null rather than throw.
            Assert.Null(Wait(AppManager.Fornitori.GetItemAsync(f.Id)));
        }

        [Fact]
        public void NewItemsAreNumberedInTurnAndAnEditKeepsTheNumber()
        {
            Loop.Attach();
            var a = new CodiceIVA { Id = Guid.NewGuid().ToString(), Codice = "N1", Descrizione = "Esente", PercentualeIVA = 0 };
            var b = new CodiceIVA { Id = Guid.NewGuid().ToString(), Codice = "N2", Descrizione = "Non imponibile", PercentualeIVA = 0 };
            SendAndWait(a, "AddCodIva");
            SendAndWait(b, "AddCodIva");
            // Numbers are given in order of adding: if a gets 5, b gets 6.
            Assert.Equal(a.NumCode + 1, b.NumCode);

            a.Descrizione = "Esente art. 10";
            SendAndWait(a, "EditCodIva");
            // An edit keeps the stored item's NumCode instead of drawing a new one.
            Assert.Equal(a.NumCode, Wait(AppManager.CodiciIVA.GetItemAsync(a.Id)).NumCode);
        }

        [Fact]
        public void DescendingLoadHandsTheNewestFirst()
        {
            Loop.Attach();
            var store = new MockDataStore<Item>();
            // ContinueWith turns the init task into a Task<bool> that Wait accepts, and it
            // completes whether or not the init faults.
            Wait(store.InitAsync("UWP_test_ordine").ContinueWith(t => true));
            for (int i = 0; i < 3; i++)
                Wait(store.AddItemAsync(new Item { Id = Guid.NewGuid().ToString(), Text = "n" + i }));

            var order = new List<string>();
            // No loop runs before the assertion, so every callback is expected to have run by the
            // time this call returns, newest first: n2, n1, n0.
            store.LoadAsyncItemsAsync(o => order.Add(o.Text), null, descending: true);
            Assert.Equal(new[] { "n2", "n1", "n0" }, order);
        }

        [Fact]
        public void LoadingTheLatestIntoAnEmptyListLoadsAllAndEnds()
        {
            Loop.Attach();
            var fresh = new ImpostazioniViewModel();
            fresh.InitAsync();
            // Waiting for IsInit and then draining the loop lets the first load finish before
            // detaching and asking for the latest items.
            Assert.True(Loop.RunUntil(() => fresh.DataStore.IsInit));
            Loop.RunUntilIdle();
            Detach<Impostazione>(fresh, "Impostazione");
            // On an empty list, loading the latest must load every setting, set LoadComplete and
            // clear IsBusy, ending with the same count as the app's store.
            fresh.LoadLastItemsCommand.Execute(null);
            Assert.True(Loop.RunUntil(() => fresh.LoadComplete && !fresh.IsBusy));
            Assert.Equal(AppManager.Impostazioni.Items.Count, fresh.Items.Count);
        }

        [Fact]
        public void SettingsRoundTripAndSurviveAReload()
        {
            Loop.Attach();
            var imp = AppManager.Impostazioni;
            imp.SalvaImpostazione("SMTP_PORT", 2525);
            imp.SalvaImpostazione("AZIENDA", new Fornitore { Nome = "Bottega Nova", PartitaIVA = "01234567890" });
            imp.SalvaImpostazione("USA_SSL", true);
            // Waits until USA_SSL is stored once, so the earlier saves have landed before
            // SMTP_PORT is saved a second time.
            Assert.True(Loop.RunUntil(() => imp.Items.Count(o => o.Codice == "USA_SSL") == 1));
            imp.SalvaImpostazione("SMTP_PORT", 587);
            Loop.RunUntilIdle();

            Assert.Equal(587, imp.GetImpostazione<int>("SMTP_PORT"));
            // A key never saved gives the type's default, 0 for int.
            Assert.Equal(0, imp.GetImpostazione<int>("NON_SALVATA"));

            var fresh = new ImpostazioniViewModel();
            fresh.InitAsync(true);
            Assert.True(Loop.RunUntil(() => fresh.LoadComplete));
            Detach<Impostazione>(fresh, "Impostazione");
            // Saving a key again replaces its entry: the reload holds one SMTP_PORT with the later
            // value 587, and an object setting comes back as a Fornitore.
            Assert.Single(fresh.Items, o => o.Codice == "SMTP_PORT");
            Assert.Equal(587, fresh.GetImpostazione<int>("SMTP_PORT"));
            Assert.True(fresh.GetImpostazione<bool>("USA_SSL"));
            Assert.Equal("01234567890", fresh.GetImpostazione<Fornitore>("AZIENDA").PartitaIVA);
        }

        [Fact]
        public void NextDocumentNumberCountsPerCausaleAndYear()
        {
            Loop.Attach();
            var docs = AppManager.DDTUscita;
            var cliente = new Cliente { Id = Guid.NewGuid().ToString(), Nome = "Mario Bianchi" };
            var ddt = new DocumentoUscita { Id = Guid.NewGuid().ToString(), Cliente = cliente, Causale = CausaleDocumentoUscita.DDT, Data = new DateTime(2031, 5, 2) };
            // The first DDT of a year with no documents is numbered 1.
            ddt.Numero = docs.GetNextNumeroDocumento(ddt.Causale, 2031);
            Assert.Equal(1, ddt.Numero);
            docs.SalvaDocumento(ddt);
            Assert.True(Loop.RunUntil(() => docs.ItemsFiltered[(int)CausaleDocumentoUscita.DDT].Contains(ddt)));

            // Numbering is per causale and per year: after one DDT the next DDT that year is 2,
            // while a Fattura that year and a DDT the next year both start at 1.
            Assert.Equal(2, docs.GetNextNumeroDocumento(CausaleDocumentoUscita.DDT, 2031));
            Assert.Equal(1, docs.GetNextNumeroDocumento(CausaleDocumentoUscita.Fattura, 2031));
            Assert.Equal(1, docs.GetNextNumeroDocumento(CausaleDocumentoUscita.DDT, 2032));

            docs.EliminaDocumento(ddt);
            Assert.True(Loop.RunUntil(() => !docs.Items.Contains(ddt)));
            // The next number is worked out from the stored documents, so deleting the only DDT
            // brings it back to 1.
            Assert.Equal(1, docs.GetNextNumeroDocumento(CausaleDocumentoUscita.DDT, 2031));
        }
    }
}
