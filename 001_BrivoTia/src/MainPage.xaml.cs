/*
 * Main menu page of the app. Its constructor subscribes to "Error" messages so it can log and show
 * exceptions, stores the UI task scheduler in AppManager, and then checks connectivity before
 * initializing AppManager and adding the common toolbar. Each button handler either pushes a newly
 * created page onto the navigation stack or tells a fixed set of AppManager collections to reload
 * their items.
 */
using System;
using System.Threading.Tasks;
using BrivoTia.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrivoTia
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();

            // The Exception is itself the message sender. Each one is logged at error level and
            // then shown to the user in an alert with its message.
            MessagingCenter.Subscribe<Exception>(this, "Error", async (error) => {
                AppManager.Logger.Log(LogLevel.Error, error);
                await DisplayAlert("Errore!", error.Message, "OK");
            });
            // The scheduler comes from the constructor's synchronization context and is stored
            // before CheckServer runs, so it refers to the context the page was built on.
            AppManager.UiContext = TaskScheduler.FromCurrentSynchronizationContext();
            CheckServer();
        }

        public async void CheckServer()
        {
            string ip = AppManager.API_Server;
            var current = Connectivity.NetworkAccess;
            // Only full internet access counts here. Any other NetworkAccess value shows the
            // warning and skips both initialization and toolbar setup.
            if (current != NetworkAccess.Internet)
            {
                await DisplayAlert("Connessione assente", "Verificare che sia presente una connessione internet", "OK");
            }
            else
            {
                // Init and the toolbar setup are queued to the main thread instead of running
                // inline.
                Device.BeginInvokeOnMainThread(() =>
                {
                    AppManager.Init(true);

                    this.AddCommonToolbar();
                });
            }
        }

        private void aggiorna_Clicked(object sender, EventArgs e)
        {
            // Executes LoadItemsCommand with no parameter on each of the twelve collections, in
            // the order listed. The commands are only started here, and nothing waits for them to
            // finish.
            foreach (Util.ILoadingItems lista in new Util.ILoadingItems[] { AppManager.Impostazioni, AppManager.CodiciIVA, AppManager.Fornitori,
                AppManager.Prodotti, AppManager.Clienti, AppManager.Ordini, AppManager.Arrivi, AppManager.Categorie, AppManager.Lotti,
                AppManager.Magazzino, AppManager.DDTUscita, AppManager.Vettori })
                lista.LoadItemsCommand.Execute(null);
        }

        /// <summary>
        /// This handler and the ones below build a new page instance on every click rather than
        /// reusing an existing one.
        /// </summary>
        private async void Fornitori_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PushAsync(new FornitoriPage());
        }

        private async void Clienti_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PushAsync(new ClientiPage());
        }

        private async void Vettori_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PushAsync(new VettoriPage());
        }

        private async void Magazzino_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PushAsync(new MagazzinoPage());
        }

        private async void Scarico_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PushAsync(new ScaricoPage());
        }

        private async void Reso_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PushAsync(new ResoPage());
        }

        private async void Documenti_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PushAsync(new DocumentiTabPage());
        }

        private async void Ordini_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PushAsync(new OrdiniPage());
        }

        private async void Impostazioni_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PushAsync(new ImpostazioniPage());
        }

        private async void Articoli_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PushAsync(new ProdottiPage());
        }

        private async void IVA_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PushAsync(new CodIVAPage());
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PushAsync(new AttributiPage());
        }

        private async void Button_Clicked_1(object sender, EventArgs e)
        {
            await this.Navigation.PushAsync(new NewLotto());
        }
    }
}
