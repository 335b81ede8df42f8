/*
 * Exercises the supplier, customer, carrier, VAT code and settings registries by opening pages
 * from the main page, tapping buttons by their text and reading back what AppManager stored. The
 * page reached by each tap is read from App.Current, so each tap is expected to land on a known
 * page in order. Deletions and list filters are checked through the rows and ItemsSource of the
 * page's ListView. The settings test reloads the settings in a new ImpostazioniViewModel to show
 * they were stored and not only held by the page.
 */
using System;
using System.Linq;
using BrivoTia.Models;
using BrivoTia.ViewModels;
using BrivoTia.Views;
using Xamarin.Forms;
using Xunit;
using static BrivoTia.Tests.AppFixture;

namespace BrivoTia.Tests
{
    /// <summary>
    /// The registries, driven through their pages from the main page as a person uses them.
    /// </summary>
    public class RegistryTests : AppTest
    {
        public RegistryTests(AppFixture app) : base(app) { }

        [Fact]
        public void SupplierWithAContactIsSavedFromItsPage()
        {
            Loop.Attach();
            var page = App.Open<NewFornitorePage>("Fornitori", "Aggiungi");
            page.Item.Nome = "Frutta Sud";
            // Aggiungi Contatto leads to a NewContattoPage, and Accetta returns to the supplier
            // page before Salva.
            App.Tap("Aggiungi Contatto");
            ((NewContattoPage)App.Current).Item.Nome = "Rita";
            App.Tap("Accetta");
            App.Tap("Salva");

            Assert.IsType<FornitoriPage>(App.Current);
            var saved = Wait(AppManager.Fornitori.GetItemAsync(page.Item.Id));
            Assert.Equal("Frutta Sud", saved.Nome);
            Assert.Equal("Rita", Assert.Single(saved.Contatti).Nome);
            // The new supplier must hold the highest code in the list; for example, with stored
            // codes 1 to 7 it gets 8. Every code is parsed with int.Parse, so a non-numeric
            // supplier code in the store makes this line throw.
            Assert.Equal(page.Item.Codice, (AppManager.Fornitori.Items.Select(o => int.Parse(o.Codice)).Max()).ToString());
        }

        [Fact]
        public void APrivatePersonWithoutNameIsNotSaved()
        {
            Loop.Attach();
            var page = App.Open<NewFornitorePage>("Fornitori", "Aggiungi");
            page.Item.IsPersonaFisica = true;
            page.Item.CognomePersonaFisica = "Neri";
            App.Tap("Salva");

            // With the private-person flag set and only the surname filled, Salva keeps the page
            // open, raises an alert starting "Persona fisica" and stores nothing.
            Assert.Same(page, App.Current);
            Assert.Contains(Alerts, a => a.StartsWith("Persona fisica"));
            Assert.DoesNotContain(AppManager.Fornitori.Items, o => o.Id == page.Item.Id);
        }

        [Fact]
        public void CustomerWithAShippingAddressIsSavedFromItsPage()
        {
            Loop.Attach();
            var page = App.Open<NewClientePage>("Clienti", "Aggiungi");
            page.Item.Nome = "Bar Centrale";
            App.Tap("Indirizzi");
            App.Tap("Aggiungi");
            var indirizzo = ((NewIndirizzoPage)App.Current).Item;
            indirizzo.Indirizzo = "Via Roma 1";
            App.Tap("Accetta");
            // Accetta closes the address editor and Ok closes the address list, returning to the
            // customer page for Salva.
            App.Tap("Ok");
            App.Tap("Salva");

            var saved = Wait(AppManager.Clienti.GetItemAsync(page.Item.Id));
            Assert.Equal("Bar Centrale", saved.Nome);
            Assert.Equal("Via Roma 1", Assert.Single(saved.IndirizziSpedizione).Indirizzo);

            var clienti = App.Open<ClientiPage>("Clienti");
            Find<ListView>(clienti, l => true).SelectedItem = AppManager.Clienti.GetItem(saved.Id);
            Assert.IsType<NewClientePage>(App.Current);
            App.Tap("Indirizzi");
            var indirizzi = Assert.IsType<IndirizziPage>(App.Current);
            Find<ListView>(indirizzi, l => true).SelectedItem = indirizzi.Items[0];
            ((NewIndirizzoPage)App.Current).Item.Indirizzo = "Via Po 2";
            App.Tap("Accetta");
            // No Salva follows. Accetta on an address of an already stored customer must persist
            // the change by itself, which the loop waits for by re-reading the customer.
            Assert.True(Loop.RunUntil(() => Wait(AppManager.Clienti.GetItemAsync(saved.Id)).IndirizziSpedizione[0].Indirizzo == "Via Po 2"));
        }

        /// <summary>
        /// T is bound to Fornitore and the call with a Cliente compiles, so Cliente derives from
        /// Fornitore. The awaited message is PostDeleteFornitore or PostDeleteCliente, built from
        /// the type name. The search text is set to the item's name before its row and delete.png
        /// button are looked up.
        /// </summary>
        private void DeleteFromList<T>(string pagina, T item) where T : Fornitore
        {
            var lista = App.Open<ContentPage>(pagina);
            Find<SearchBar>(lista, b => true).Text = item.Nome;
            var elimina = Find<Button>(Row(lista, item), b => (b.ImageSource as FileImageSource)?.File == "delete.png");
            WaitFor<T>("PostDelete" + typeof(T).Name, () => ((IButtonController)elimina).SendClicked());
            Assert.DoesNotContain(item.Id, Find<ListView>(lista, l => true).ItemsSource.Cast<T>().Select(o => o.Id));
        }

        [Fact]
        public void ADeletedSupplierOrCustomerLeavesItsList()
        {
            Loop.Attach();
            var fornitore = new Fornitore { Id = Guid.NewGuid().ToString(), Codice = AppManager.Fornitori.GetNextCode(), Nome = "Da eliminare" };
            SendAndWait(fornitore, "AddFornitore");
            var cliente = new Cliente { Id = Guid.NewGuid().ToString(), Codice = AppManager.Clienti.GetNextCode(), Nome = "Da eliminare" };
            SendAndWait(cliente, "AddCliente");
            DeleteFromList("Fornitori", fornitore);
            DeleteFromList("Clienti", cliente);
        }

        /// <summary>
        /// Pushes the page straight onto the main navigation instead of going through a button,
        /// then returns the items its ListView shows, cast to T.
        /// </summary>
        private System.Collections.Generic.List<T> Listed<T>(Page page)
        {
            App.Application.MainPage.Navigation.PushAsync(page);
            Assert.Same(page, App.Current);
            return Find<ListView>(page, l => true).ItemsSource.Cast<T>().ToList();
        }

        [Fact]
        public void OnlyActiveSuppliersAndCustomersCanBePicked()
        {
            Loop.Attach();
            var fornitore = new Fornitore { Id = Guid.NewGuid().ToString(), Codice = AppManager.Fornitori.GetNextCode(), Nome = "Fornitore cessato", Disabilitato = true };
            SendAndWait(fornitore, "AddFornitore");
            var cliente = new Cliente { Id = Guid.NewGuid().ToString(), Codice = AppManager.Clienti.GetNextCode(), Nome = "Cliente cessato", Disabilitato = true };
            SendAndWait(cliente, "AddCliente");

            // A page built with true leaves out disabled records; the parameterless constructor
            // lists them too.
            Assert.DoesNotContain(fornitore, Listed<Fornitore>(new FornitoriPage(true)));
            Assert.Contains(fornitore, Listed<Fornitore>(new FornitoriPage()));
            Assert.DoesNotContain(cliente, Listed<Cliente>(new ClientiPage(true)));
            Assert.Contains(cliente, Listed<Cliente>(new ClientiPage()));
        }

        [Fact]
        public void CarrierIsAddedAndDeletedFromItsPages()
        {
            Loop.Attach();
            var page = App.Open<NewVettorePage>("Vettori", "Aggiungi");
            page.Item.Nome = "Trasporti Veloci";
            App.Tap("Salva");
            Assert.True(Loop.RunUntil(() => AppManager.Vettori.Items.Any(o => o.Id == page.Item.Id)));

            var lista = Assert.IsType<VettoriPage>(App.Current);
            // The delete button is found by its image file in the carrier's row. The test then
            // waits for the carrier to leave the list and for GetItemAsync to return null.
            var elimina = Find<Button>(Row(lista, page.Item), b => (b.ImageSource as FileImageSource)?.File == "delete.png");
            ((IButtonController)elimina).SendClicked();
            Assert.True(Loop.RunUntil(() => !AppManager.Vettori.Items.Any(o => o.Id == page.Item.Id)));
            Assert.Null(Wait(AppManager.Vettori.GetItemAsync(page.Item.Id)));
        }

        [Fact]
        public void VatCodeIsAddedFromItsPage()
        {
            Loop.Attach();
            var page = App.Open<NewCodiceIvaPage>("Codici IVA", "Aggiungi");
            page.Item.Codice = "10";
            page.Item.Descrizione = "IVA 10%";
            page.Item.PercentualeIVA = 10;
            App.Tap("Salva");
            Assert.True(Loop.RunUntil(() => AppManager.CodiciIVA.Items.Any(o => o.Id == page.Item.Id)));
            Assert.Equal(10, Wait(AppManager.CodiciIVA.GetItemAsync(page.Item.Id)).PercentualeIVA);
        }

        [Fact]
        public void SettingsPageShowsAndStoresTheSettings()
        {
            Loop.Attach();
            var page = App.Open<ImpostazioniPage>("Impostazioni");
            page.Item.Nome = "Bottega Nova srl";
            // SMTP and SMTP_PORT are set on the page itself, not on Item. The port is checked
            // through a fresh view model and the host by reopening the page.
            page.SMTP = "127.0.0.1";
            page.SMTP_PORT = 2526;
            App.Tap("Salva");
            Loop.RunUntilIdle();

            // A new view model is initialised and waited on through LoadComplete, so the values
            // read come from what Salva stored and not from the open page. The company setting
            // comes back as a Fornitore.
            var fresh = new ImpostazioniViewModel();
            fresh.InitAsync(true);
            Assert.True(Loop.RunUntil(() => fresh.LoadComplete));
            Detach<Impostazione>(fresh, "Impostazione");
            Assert.Equal("Bottega Nova srl", fresh.GetImpostazione<Fornitore>("AZIENDA").Nome);
            Assert.Equal(2526, fresh.GetImpostazione<int>("SMTP_PORT"));

            page = App.Open<ImpostazioniPage>("Impostazioni");
            Assert.Equal("127.0.0.1", page.SMTP);
        }
    }
}
