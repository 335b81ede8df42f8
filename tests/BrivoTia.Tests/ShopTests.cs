/*
 * Checks the app's link with the WooCommerce shop at App.Url. It covers the catalogue loaded into
 * AppManager and its local cache, products pushed through MessagingCenter and read back with
 * App.Shop, orders fetched and deleted from OrdiniPage, and shop stock quantities driven by lots.
 * Maglia builds the test products: one Materiale attribute with one option, plus a Taglia
 * attribute only when sizes are given, which decides between a simple and a variable product. Some
 * tests change the shop with raw HTTP PUTs, then check that the app's next read or sync picks up
 * or undoes the change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrivoTia.Models;
using WooCommerceNET.WooCommerce.v3;
using Xunit;
using static BrivoTia.Tests.AppFixture;

namespace BrivoTia.Tests
{
    public class ShopTests : AppTest
    {
        public ShopTests(AppFixture app) : base(app) { }

        [Fact]
        public void CatalogueIsLoadedAndStaysCachedWithTheShopDown()
        {
            Loop.Attach();
            // Two categories are expected, forming one root with one child, plus three terms for
            // attribute 15.
            Assert.Equal(new[] { "Abbigliamento", "Maglie" }, AppManager.AllCategory.Select(o => o.name));
            var root = Assert.Single(AppManager.CategorieTree);
            Assert.Equal("Maglie", Assert.Single(root.SubItems).Item.name);
            Assert.Equal(new[] { "S", "M", "L" }, AppManager.AllTerms[15].Select(o => o.name));
            Assert.Equal("Nova", AppManager.AllBrand[0].Name);

            // The cache is read through its own LocalDB on the app's database path and polled
            // until both categories are stored.
            var cache = new Services.LocalDB<Models.DB.CatItemDB>(Constants.DatabasePath);
            Assert.True(Loop.RunUntil(() => Wait(cache.GetItemsAsync()).Count == 2));

            App.WithBackendDown(() =>
            {
                // ContinueWith(t => true) yields a task that completes even if Init_WC faults, so
                // Wait does not throw while the backend is down. The counts after it must still
                // match the loaded ones.
                Wait(AppManager.Init_WC().ContinueWith(t => true));
                Assert.Equal(2, AppManager.AllCategory.Count);
                Assert.Equal(2, AppManager.AllAttributes.Count);
                Assert.Equal(3, AppManager.AllTerms[15].Count);
                Assert.Equal("Nova", AppManager.AllBrand[0].Name);
            });
        }

        [Fact]
        public void EveryBrandIsReadAndCached()
        {
            Loop.Attach();
            // Twelve brands are expected in memory and, after polling, twelve rows in the brand
            // cache.
            Assert.Equal(12, AppManager.AllBrand.Count);
            var cache = new Services.LocalDB<Models.DB.BrandDB>(Constants.DatabasePath);
            Assert.True(Loop.RunUntil(() => Wait(cache.GetItemsAsync()).Count == 12));
        }

        internal static Prodotto Maglia(string codice, params string[] taglie)
        {
            var p = new Prodotto { Id = Guid.NewGuid().ToString(), Codice = codice, Nome = "Maglia " + codice, Listino = 30, Prezzo = 25 };
            p.WooProduct.attributes = new List<ProductAttributeLine>
            {
                new ProductAttributeLine { id = 40, name = "Materiale", visible = true, options = new List<string> { "Cotone" } }
            };
            // With no sizes only the Materiale line is present. For example, Maglia("SEMPLICE")
            // becomes a simple product, while Maglia("VARIABILE", "S", "M") gets two variations,
            // each carrying the single Materiale option.
            if (taglie.Length > 0)
                p.WooProduct.attributes.Add(new ProductAttributeLine { id = 15, name = "Taglia", visible = true, options = taglie.ToList() });
            return p;
        }

        [Fact]
        public void SimpleAndVariableProductsAreKeptInStepWithTheShop()
        {
            Loop.Attach();
            var semplice = Maglia("SEMPLICE");
            SendAndWait(semplice, "AddProdotto");
            var woo = App.Shop($"products/{semplice.WooProduct.id}");
            Assert.Equal("simple", (string)woo["type"]);
            Assert.Equal("Maglia SEMPLICE", (string)woo["name"]);

            var variabile = Maglia("VARIABILE", "S", "M");
            variabile.Brand = AppManager.AllBrand[0];
            SendAndWait(variabile, "AddProdotto");
            int id = variabile.WooProduct.id.Value;
            Assert.Equal("variable", (string)App.Shop($"products/{id}")["type"]);
            Assert.Equal("Nova", (string)App.Shop($"products/{id}")["brands"][0]["name"]);
            var varianti = App.Shop($"products/{id}/variations");
            Assert.Equal(new[] { "S", "M" }, varianti.Select(v => (string)v["attributes"].Single(a => (int)a["id"] == 15)["option"]));
            Assert.All(varianti, v => Assert.Equal("Cotone", (string)v["attributes"].Single(a => (int)a["id"] == 40)["option"]));
            Assert.Equal(2, variabile.Variazioni.Count);

            // Replacing the sizes with M and L and sending EditProdotto must leave exactly the M
            // and L variations; OrderByDescending puts them in the order M, L. The variation ids
            // must also equal the product's own variations list, so none is left over.
            variabile.WooProduct.attributes.Single(a => a.id == 15).options = new List<string> { "M", "L" };
            SendAndWait(variabile, "EditProdotto");
            varianti = App.Shop($"products/{id}/variations");
            Assert.Equal(new[] { "M", "L" }, varianti.Select(v => (string)v["attributes"].Single(a => (int)a["id"] == 15)["option"]).OrderByDescending(o => o));
            Assert.Equal(varianti.Select(v => (int)v["id"]).OrderBy(o => o), App.Shop($"products/{id}")["variations"].Select(v => (int)v).OrderBy(o => o));

            SendAndWait(variabile, "DeleteProdotto");
            // After DeleteProdotto, reading the product from the shop must fail with an HTTP
            // error.
            Assert.Throws<System.Net.Http.HttpRequestException>(() => App.Shop($"products/{id}"));
            Assert.DoesNotContain(variabile, AppManager.Prodotti.Items);
        }

        [Fact]
        public void ADuplicateProductCodeIsRefused()
        {
            Loop.Attach();
            SendAndWait(Maglia("DOPPIO"), "AddProdotto");
            int prodotti = App.Shop("products?per_page=100").Count();
            int errori = Loop.Errors.Count;

            // The message is sent directly and the loop is run until idle, instead of using
            // SendAndWait. The refusal must show as exactly one new error containing "già
            // utilizzato", and neither the shop nor the local list may gain a product.
            Xamarin.Forms.MessagingCenter.Send(Maglia("DOPPIO"), "AddProdotto");
            Loop.RunUntilIdle();
            Assert.Contains("già utilizzato", Loop.Errors.Skip(errori).Single().Message);
            Assert.Equal(prodotti, App.Shop("products?per_page=100").Count());
            Assert.Single(AppManager.Prodotti.Items, o => o.Codice == "DOPPIO");
        }

        [Fact]
        public void OrdersPageRefreshesSearchesAndDeletesOrders()
        {
            Loop.Attach();
            var page = App.Open<Views.OrdiniPage>("Ordini e-commerce");
            App.Tap("Aggiorna");
            Assert.True(Loop.RunUntil(() => AppManager.Ordini.Items.Count == 2));
            var registrato = AppManager.Ordini.Items.Single(o => o.WooOrder.id == 100);
            Assert.Equal("Anna", registrato.WooCliente.first_name);
            Assert.Null(AppManager.Ordini.Items.Single(o => o.WooOrder.id == 101).WooCliente);

            // Raises order 101's total and modification time on the shop. The next Aggiorna must
            // update the existing order in place, leaving the count at two.
            using (var http = new System.Net.Http.HttpClient())
                http.PutAsync(App.Url + "/wp-json/wc/v3/orders/101", new System.Net.Http.StringContent(
                    @"{""total"":""15.00"",""date_modified"":""2026-12-03T09:00:00""}", System.Text.Encoding.UTF8, "application/json")).Wait();
            App.Tap("Aggiorna");
            Assert.True(Loop.RunUntil(() => AppManager.Ordini.Items.Single(o => o.WooOrder.id == 101).WooOrder.total == 15m));
            Loop.RunUntilIdle();
            Assert.Equal(2, AppManager.Ordini.Items.Count);

            var lista = Find<Xamarin.Forms.ListView>(page, l => true);
            // A lowercase search must find the order by its customer's first name. The text is
            // cleared again before the row is looked up.
            Find<Xamarin.Forms.SearchBar>(page, b => true).Text = "anna";
            Assert.Equal(new[] { registrato }, lista.ItemsSource.Cast<Ordine>());
            Find<Xamarin.Forms.SearchBar>(page, b => true).Text = "";

            // The first button found in the row is taken as its delete button.
            var elimina = Find<Xamarin.Forms.Button>(Row(page, registrato), b => true);
            WaitFor<Ordine>("PostDeleteOrdine", () => ((Xamarin.Forms.IButtonController)elimina).SendClicked());
            Assert.DoesNotContain(registrato, AppManager.Ordini.Items);
            Assert.Null(Wait(AppManager.Ordini.GetItemAsync(registrato.Id)));
        }

        [Fact]
        public void OnlyOrdersBeingProcessedAreAskedFor()
        {
            Loop.Attach();
            var chiesti = new List<int?>();
            // Records the id of every order announced with AddOrdine, and unsubscribes before the
            // assertions so the handler does not outlive the test. Orders 102 and 103 must not be
            // announced, and every stored order must have status processing.
            Xamarin.Forms.MessagingCenter.Subscribe<Ordine>(chiesti, "AddOrdine", o => chiesti.Add(o.WooOrder.id));
            Assert.True(Wait(AppManager.AggiornaListaOrdini()));
            Loop.RunUntilIdle();
            Xamarin.Forms.MessagingCenter.Unsubscribe<Ordine>(chiesti, "AddOrdine");
            Assert.DoesNotContain(102, chiesti);
            Assert.DoesNotContain(103, chiesti);
            Assert.DoesNotContain(AppManager.Ordini.Items, o => o.WooOrder.status != "processing");
        }

        [Fact]
        public void StockSyncSetsTheShopQuantities()
        {
            Loop.Attach();
            var prodotto = Maglia("SCORTA");
            SendAndWait(prodotto, "AddProdotto");
            int id = prodotto.WooProduct.id.Value;

            var lotto = new Lotto { Id = Guid.NewGuid().ToString(), CodiceArticolo = "SCORTA", DataCreazione = DateTime.Today, Quanto = 6, Colli = 6 };
            SendAndWait(lotto, "AddLotto");
            Assert.True(Loop.RunUntil(() => (int?)App.Shop($"products/{id}")["stock_quantity"] == 6));

            // Sets the quantity to 99 on the shop. SyncScorteECommerce must write back 6 from the
            // lot, and ContinueWith keeps a failed sync from throwing in Wait.
            using (var http = new System.Net.Http.HttpClient())
                http.PutAsync(App.Url + $"/wp-json/wc/v3/products/{id}", new System.Net.Http.StringContent(
                    @"{""stock_quantity"":99}", System.Text.Encoding.UTF8, "application/json")).Wait();
            Assert.True(Loop.RunUntil(() => AppManager.Magazzino.Items.Any(s => s.Lotto.Id == lotto.Id)));
            Wait(AppManager.Magazzino.SyncScorteECommerce().ContinueWith(t => true));
            Assert.Equal(6, (int)App.Shop($"products/{id}")["stock_quantity"]);
        }
    }
}
