/*
 * Drives goods receipt, stock views, returns and unloads through their pages and checks the lots,
 * stock and shop quantities that result. Articolo and Variabile store a simple or sized product,
 * Fornitore stores a supplier with the next code, Lotto sends a lot straight through AddLotto, and
 * Carico registers one by hand on the NewLotto page. Tests that sum quantities use their own
 * article codes because stock is grouped by CodiceArticolo. AppManager.Pesata is static state, and
 * the unload test clears it before and after.
 */
using System;
using System.Linq;
using BrivoTia.Models;
using BrivoTia.Views;
using Xamarin.Forms;
using Xunit;
using static BrivoTia.Tests.AppFixture;

namespace BrivoTia.Tests
{
    /// <summary>
    /// Goods receipt, stock and returns, through their pages.
    /// </summary>
    public class StockTests : AppTest
    {
        public StockTests(AppFixture app) : base(app) { }

        private void Choose(string button, object item)
        {
            App.Tap(button);
            // Selecting the item in the list the button opened must bring the user back to
            // NewLotto.
            Find<ListView>(App.Current, l => true).SelectedItem = item;
            Assert.IsType<NewLotto>(App.Current);
        }

        /// <summary>
        /// Registers a lot of the article from the Carico page and gives it.
        /// </summary>
        private Lotto Carico(Prodotto prodotto, Fornitore fornitore, int pezzi)
        {
            var page = App.Open<NewLotto>("Carico");
            Choose("Cerca", prodotto);
            Choose("Cerca fornitore", fornitore);
            page.Item.Quanto = pezzi;
            page.Item.Colli = pezzi;
            page.Item.Costo = 5;
            page.Item.PrezzoConsigliato = 12;
            var lotto = page.Item;
            // The wait is filtered to this lot object, so another lot's PostAddLotto does not end
            // it. After registering, the page replaces Item with a lot whose LottoCode is one
            // higher, for example 41 then 42, which marks the registration as finished.
            WaitFor<Lotto>("PostAddLotto", () => App.Tap("Registra"), o => o == lotto);
            Assert.True(Loop.RunUntil(() => page.Item != lotto && page.Item.LottoCode == lotto.LottoCode + 1));
            return lotto;
        }

        private Prodotto Articolo(string codice)
        {
            var p = new Prodotto { Id = Guid.NewGuid().ToString(), Codice = codice, Nome = "Articolo " + codice, Prezzo = 12 };
            // An empty attribute list gives a product with no sizes.
            p.WooProduct.attributes = new System.Collections.Generic.List<WooCommerceNET.WooCommerce.v3.ProductAttributeLine>();
            SendAndWait(p, "AddProdotto");
            return p;
        }

        private Fornitore Fornitore()
        {
            var f = new Fornitore { Id = Guid.NewGuid().ToString(), Codice = AppManager.Fornitori.GetNextCode(), Nome = "Grossista" };
            SendAndWait(f, "AddFornitore");
            return f;
        }

        [Fact]
        public void ALotIsRegisteredFromTheCaricoPageAndShowsAsStock()
        {
            Loop.Attach();
            var page = App.Open<NewLotto>("Carico");
            // Registering with no product chosen must raise the product alert and store nothing.
            App.Tap("Registra");
            Assert.Contains("Inserimento dati: Inserire il prodotto", Alerts);
            Assert.DoesNotContain(AppManager.Lotti.Items, o => o.Id == page.Item.Id);

            var lotto = Carico(Articolo("CARICO"), Fornitore(), 4);
            // The code is the year plus LottoCode padded to five digits; for example, LottoCode 37
            // gives "<year>.00037".
            Assert.Equal($"{DateTime.Today.Year}.{lotto.LottoCode:00000}", lotto.Codice);
            Assert.Contains(lotto, AppManager.Lotti.Items);
            Assert.True(Loop.RunUntil(() => AppManager.Magazzino.Items.Any(s => s.Lotto.Id == lotto.Id)));
            var gruppo = AppManager.Magazzino.GetGruppi().Single(g => g.CodiceArticolo == "CARICO");
            Assert.Equal(4, gruppo.PezziResidui);

            var situazione = App.Open<MagazzinoPage>("Magazzino");
            Find<ListView>(situazione, l => true).SelectedItem = gruppo;
            var scheda = Assert.IsType<StockListPage>(App.Current);
            Assert.Equal(lotto.Id, Assert.Single(scheda.Items).Lotto.Id);
        }

        [Fact]
        public void AReturnIsTakenByBarcodeAndLotCodesAreLookedUp()
        {
            Loop.Attach();
            var lotto = Carico(Articolo("RESO"), Fornitore(), 6);
            // Lotti answers for a code at once, while Magazzino is polled until its stock appears.
            // GetFirstBarcode must find the article from its lowercase code, and an unused code
            // gives null.
            Assert.Same(lotto, AppManager.Lotti.GetBarcode(lotto.Codice));
            Assert.True(Loop.RunUntil(() => AppManager.Magazzino.GetBarcode(lotto.Codice) != null));
            Assert.Equal("RESO", AppManager.Magazzino.GetFirstBarcode("reso").CodiceArticolo);
            Assert.Null(AppManager.Lotti.GetBarcode("1999.99999"));

            var page = App.Open<ResoPage>("Reso");
            // The two entries are told apart by keyboard: the non-numeric one takes the lot code
            // and the numeric one the quantity.
            Find<Entry>(page, e => e.Keyboard != Keyboard.Numeric).Text = lotto.Codice;
            Assert.Equal(lotto.Id, page.Stock.Id);
            var quantita = Find<Entry>(page, e => e.Keyboard == Keyboard.Numeric);
            quantita.Text = "2";
            App.Tap("Salva");
            Assert.True(Loop.RunUntil(() => AppManager.Magazzino.GetBarcode(lotto.Codice).Scarichi.Count > 0));
            var stock = AppManager.Magazzino.GetBarcode(lotto.Codice);
            Assert.Equal(CausalePesata.ResoAlFornitore, Assert.Single(stock.Scarichi).Causale);
        }

        [Fact]
        public void AnUnloadThatReturnsToTheSupplierNamesTheSupplier()
        {
            Loop.Attach();
            var fornitore = Fornitore();
            // The static weighing is cleared so that this test neither inherits one nor leaves one
            // behind.
            AppManager.Pesata = null;
            var page = App.Open<ScaricoPage>("Scarico");
            page.Pesata.IdCliente = fornitore.Id;
            // The cause picker is the one with as many items as CausalePesata has values. The enum
            // value serves as the index, so the picker must list causes in enum order.
            Find<Picker>(page, p => p.Items.Count == Enum.GetValues(typeof(CausalePesata)).Length).SelectedIndex = (int)CausalePesata.ResoAlFornitore;
            Assert.NotNull(Find<Label>(page, l => l.Text == fornitore.Nome));
            AppManager.Pesata = null;
        }

        [Fact]
        public void InternalNumbersFollowOnePerYear()
        {
            Loop.Attach();
            int primo = Wait(AppManager.Magazzino.GetNextInterno());
            Assert.Equal(primo + 1, Wait(AppManager.Magazzino.GetNextInterno()));
        }

        private static Prodotto Variabile(string codice, params string[] taglie)
        {
            var p = ShopTests.Maglia(codice, taglie);
            SendAndWait(p, "AddProdotto");
            return p;
        }

        private static Lotto Lotto(Prodotto articolo, string taglia, int pezzi)
        {
            // A lot is tied to a size through Descrizione, copied from the variation whose
            // attributes include that option; with no size it stays null.
            var lotto = new Lotto { Id = Guid.NewGuid().ToString(), CodiceArticolo = articolo.Codice, DataCreazione = DateTime.Today, Quanto = pezzi, Colli = pezzi,
                Descrizione = taglia == null ? null : articolo.Variazioni.Single(v => v.attributes.Any(a => a.option == taglia)).description };
            SendAndWait(lotto, "AddLotto");
            Assert.True(Loop.RunUntil(() => AppManager.Magazzino.Items.Any(s => s.Lotto.Id == lotto.Id)));
            return lotto;
        }

        private System.Collections.Generic.List<Lotto> Giacenza(string codice)
        {
            var situazione = App.Open<MagazzinoPage>("Magazzino");
            Find<ListView>(situazione, l => true).SelectedItem = AppManager.Magazzino.GetGruppi().Single(g => g.CodiceArticolo == codice);
            return Assert.IsType<StockListPage>(App.Current).Giacenza;
        }

        [Fact]
        public void AnArticlesStockCountsOnlyItsOwnLots()
        {
            Loop.Attach();
            var maglia = Variabile("TSH01", "S", "M");
            var felpa = Variabile("FEL02", "M", "L");
            var semplice = Articolo("SEMPLICE01");
            Lotto(maglia, "M", 3);
            Lotto(felpa, "M", 4);
            Lotto(semplice, null, 2);

            // Giacenza has one entry per size in the product's order. TSH01 (S, M) with 3 M pieces
            // gives 0, 3, and FEL02 (M, L) with 4 M pieces gives 4, 0, so one article's M lot
            // never counts for the other's.
            Assert.Equal(new[] { 0, 3 }, Giacenza("TSH01").Select(o => o.Quanto));
            Assert.Equal(new[] { 4, 0 }, Giacenza("FEL02").Select(o => o.Quanto));
            Assert.Equal(2, Assert.Single(Giacenza("SEMPLICE01")).Quanto);
        }

        [Fact]
        public void AWeighingLeavesTheShopTheStockOfEveryLiveLot()
        {
            Loop.Attach();
            var articolo = Articolo("DUELOTTI");
            int id = articolo.WooProduct.id.Value;
            var primo = Lotto(articolo, null, 3);
            Lotto(articolo, null, 4);
            // Lots of 3 and 4 give 7 on the shop. Selling one parcel from the first lot must leave
            // 6, so the shop figure still sums every lot after an unload.
            Assert.True(Loop.RunUntil(() => (int?)App.Shop($"products/{id}")["stock_quantity"] == 7));

            var pesata = new Pesata { Id = Guid.NewGuid().ToString(), Data = DateTime.Today, Causale = CausalePesata.Vendita };
            pesata.Lotti.Add(new LottoOrdinato { Id = Guid.NewGuid().ToString(), Lotto = primo, NumeroColli = 1 });
            MessagingCenter.Send(pesata, "AddPesata");
            Assert.True(Loop.RunUntil(() => AppManager.Magazzino.Items.Single(s => s.Lotto.Id == primo.Id).Scarichi.Count == 1));
            Assert.True(Loop.RunUntil(() => (int?)App.Shop($"products/{id}")["stock_quantity"] == 6));
        }

        [Fact]
        public void TheStockSearchPageListsWhatItsRefreshBrings()
        {
            Loop.Attach();
            var page = new StockSearchPage(new System.Collections.Generic.List<Stock>());
            App.Application.MainPage.Navigation.PushAsync(page);
            Assert.Same(page, App.Current);
            // The page is built empty and pushed before the lot exists, and it may show the lot
            // only after Aggiorna.
            var lotto = Lotto(Articolo("RICERCA"), null, 2);
            Assert.DoesNotContain(page.Items, s => s.Lotto.Id == lotto.Id);
            App.Tap("Aggiorna");
            Assert.True(Loop.RunUntil(() => page.Items.Any(s => s.Lotto.Id == lotto.Id)));
        }

        [Fact]
        public void TheShopStockSyncStartsAgainAfterATick()
        {
            Loop.Attach();
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
            // Uses reflection to read the non-public static timer field and to call the elapsed
            // handler, passing the timer as sender and null as event args. Renaming either member
            // breaks this test at run time, not at compile time. The handler must leave the timer
            // enabled.
            var timer = (System.Timers.Timer)typeof(AppManager).GetField("_th", flags).GetValue(null);
            typeof(AppManager).GetMethod("_th_Elapsed", flags).Invoke(null, new object[] { timer, null });
            Assert.True(Loop.RunUntil(() => timer.Enabled));
        }
    }
}
