/*
 * Drives product creation the way a user would and checks the result in the shop data read through
 * App.Shop. The first test fills NewProdottoPage, ticks a category and two sizes, and saves. It
 * then adds an image from a file and gives one variation its own code, sale price and picked
 * image. The other tests send Prodotto objects through SendAndWait, then inspect the variations
 * produced and the VAT code left on the shared list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrivoTia.Models;
using BrivoTia.Views;
using Syncfusion.XForms.Buttons;
using WooCommerceNET.WooCommerce.v3;
using Xamarin.Forms;
using Xunit;
using static BrivoTia.Tests.AppFixture;

namespace BrivoTia.Tests
{
    /// <summary>
    /// Products as a person makes them: the product page's trees, the variations and the images.
    /// </summary>
    public class ProductTests : AppTest
    {
        public ProductTests(AppFixture app) : base(app) { }

        /// <summary>
        /// Casts the check box to IButtonController and sends a click, so the box is toggled
        /// through the same path a tap uses.
        /// </summary>
        private static void Check(Page page, string text) =>
            ((IButtonController)Find<SfCheckBox>(page, c => c.Text == text)).SendClicked();

        [Fact]
        public void VariableProductIsMadeFromItsPageWithVariationsAndImages()
        {
            Loop.Attach();
            var page = App.Open<NewProdottoPage>("Articoli", "Aggiungi");
            page.Item.Codice = "felpa";
            page.Item.Nome = "Felpa";
            page.Item.Prezzo = 40;
            Check(page, "Maglie");
            Check(page, "S");
            Check(page, "M");
            App.Tap("Salva");

            // After Salva, the current page must sit inside a TabbedPage whose last child is the
            // variations page. Without a TabbedPage parent, null reaches IsType and the test
            // fails.
            var variazioni = Assert.IsType<NewVariazioniPage>(App.Current.Parent is TabbedPage t ? t.Children.Last() : null);
            var prodotto = page.Item;
            int id = prodotto.WooProduct.id.Value;
            // The code was typed in lower case and is expected back in upper case. With two sizes
            // ticked, the shop product must be of type variable.
            Assert.Equal("FELPA", prodotto.Codice);
            Assert.Equal("variable", (string)App.Shop($"products/{id}")["type"]);
            Assert.Equal(2, (int)App.Shop($"products/{id}")["categories"][0]["id"]);

            var file = Path.Combine(App.DataDir, "felpa.png");
            // The file's content is never checked; only its name comes back in the final
            // assertions.
            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
            // The path on standard input and the queued "Da file" answer are read by the add-image
            // flow that the second tab's Aggiungi item starts, so both must be in place before it
            // is activated.
            Console.SetIn(new StringReader(file + "\n"));
            Choices.Enqueue("Da file");
            ((IMenuItemController)((TabbedPage)variazioni.Parent).Children[1].ToolbarItems.Single(o => o.Text == "Aggiungi")).Activate();
            Assert.True(Loop.RunUntil(() => prodotto.WooProduct.images.Count == 1));

            var taglia = prodotto.Variazioni.Single(v => v.attributes.Any(a => a.option == "S"));
            taglia.sku = "FELPA-S";
            taglia.sale_price = 38;
            Choices.Enqueue("Dal sitoweb");
            ((IButtonController)Find<Button>(Row(variazioni, taglia), b => (b.ImageSource as FileImageSource)?.File == "edit.png")).SendClicked();
            var scelta = Assert.IsType<PickMediaPage>(App.Current);
            Assert.True(Loop.RunUntil(() => Find<ListView>(scelta, l => true).ItemsSource != null));
            // The last media item is expected to be the image uploaded above, which is why the
            // variation's image name then equals the file name without its extension.
            Find<ListView>(scelta, l => true).SelectedItem = Find<ListView>(scelta, l => true).ItemsSource.Cast<WordPressPCL.Models.MediaItem>().Last();
            Assert.Equal("felpa", taglia.image.name);

            // WaitFor performs the tap and waits for PostEditProdotto, so the shop reads below see
            // the saved variation.
            WaitFor<Prodotto>("PostEditProdotto", () => App.Tap("Salva"));
            var woo = App.Shop($"products/{id}/variations").Single(v => (string)v["attributes"][0]["option"] == "S");
            Assert.Equal("FELPA-S", (string)woo["sku"]);
            Assert.Equal(38m, (decimal)woo["sale_price"]);
            Assert.Equal("felpa", (string)woo["image"]["name"]);
            Assert.EndsWith("felpa.png", (string)App.Shop($"products/{id}")["images"][0]["src"]);
        }

        [Fact]
        public void EveryCombinationOfVariationOptionsBecomesAVariation()
        {
            Loop.Attach();
            // Taglia and Colore have two options each, so four variations are expected, with the
            // first attribute varying slowest. Materiale is expected not to multiply them but to
            // appear on every variation with its options joined by ", ".
            var p = new Prodotto { Id = Guid.NewGuid().ToString(), Codice = "COMBO", Nome = "Combo", Prezzo = 10 };
            p.WooProduct.attributes = new List<ProductAttributeLine>
            {
                new ProductAttributeLine { id = 15, name = "Taglia", options = new List<string> { "S", "M" } },
                new ProductAttributeLine { id = 2, name = "Colore", options = new List<string> { "Rosso", "Blu" } },
                new ProductAttributeLine { id = 40, name = "Materiale", options = new List<string> { "Cotone", "Lino" } },
            };
            SendAndWait(p, "AddProdotto");

            var varianti = App.Shop($"products/{p.WooProduct.id}/variations");
            Assert.Equal(new[] { "S Rosso", "S Blu", "M Rosso", "M Blu" },
                varianti.Select(v => (string)v["attributes"].Single(a => (int)a["id"] == 15)["option"] + " " + (string)v["attributes"].Single(a => (int)a["id"] == 2)["option"]));
            Assert.All(varianti, v => Assert.Equal("Cotone, Lino", (string)v["attributes"].Single(a => (int)a["id"] == 40)["option"]));
            Assert.Equal(4, p.Variazioni.Count);
        }

        [Fact]
        public void ReadingAProductLeavesTheFirstVatCodeAlone()
        {
            Loop.Attach();
            // Makes sure a first VAT code exists, since the test reads Items[0].
            if (AppManager.CodiciIVA.Items.Count == 0)
                SendAndWait(new CodiceIVA { Id = Guid.NewGuid().ToString(), Codice = "22", PercentualeIVA = 22 }, "AddCodIva");
            var primo = AppManager.CodiciIVA.Items[0];
            string codice = primo.Codice;
            var p = new Prodotto { Id = Guid.NewGuid().ToString(), Codice = "IVA5", Nome = "Iva 5", Prezzo = 10,
                CodiceIVA = new CodiceIVA { Id = Guid.NewGuid().ToString(), Codice = "5", PercentualeIVA = 5 } };
            // The product carries its own 5% code. Reading it back must give 5 while the first
            // shared code keeps its Codice, so loading a product must not write into that shared
            // entry.
            SendAndWait(p, "AddProdotto");

            Assert.Equal(5, Wait(AppManager.Prodotti.GetItemAsync(p.Id)).CodiceIVA.PercentualeIVA);
            Assert.Equal(codice, primo.Codice);
        }
    }
}
