/*
 * Shows a searchable list of DocumentoUscita records from the shared AppManager.DDTUscita view
 * model: either all of them or one causale's subset, optionally narrowed to service documents.
 * Selecting a row either hands it back to a waiting page through MessagingCenter, or opens
 * NewDocUscitaTabbedPage with the document reloaded by Id. Row buttons edit, delete, print through
 * the IStampa service, or send a Ricevuta's lines to a network printer over TCP and then flag and
 * save it. The fields _causale and _isservizio are fixed by the constructor and decide which
 * collection OnAppearing, SearchBar_TextChanged and Filter bind to the list.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrivoTia.ViewModels;
using BrivoTia.Models.Documenti;
using BrivoTia.Models;
using BrivoTia.Services;

namespace BrivoTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocUscitaPage : ContentPage
    {
        DocUscitaViewModel viewModel;

        /// <summary>
        /// When true, picking a row sends it through MessagingCenter and closes the page instead of
        /// opening the editor.
        /// </summary>
        bool _selection;

        /// <summary>
        /// A value equal to default(CausaleDocumentoUscita) means no causale filter, so Filter and
        /// SearchBar_TextChanged fall back to the whole Items list.
        /// </summary>
        CausaleDocumentoUscita _causale;
        bool _isservizio;

        /// <summary>
        /// A plain new DocUscitaPage() binds to this parameterless overload rather than the
        /// optional-argument one, so it never starts in selection mode.
        /// </summary>
        public DocUscitaPage()
        {
            InitializeComponent();

            BindingContext = viewModel = AppManager.DDTUscita;

            Title = viewModel.Title;

            this.AddCommonToolbar();

            _selection = false;
        }

        public DocUscitaPage(bool selection = false)
        {
            InitializeComponent();

            BindingContext = viewModel = AppManager.DDTUscita;

            Title = viewModel.Title;

            this.AddCommonToolbar();

            _selection = selection;
        }

        /// <summary>
        /// Unlike the other constructors, this one leaves BindingContext unset and binds the list
        /// directly to the causale's bucket in ItemsFiltered, indexed by the enum's integer value.
        /// </summary>
        public DocUscitaPage(CausaleDocumentoUscita causale, bool IsServizio = false)
        {
            InitializeComponent();

            viewModel = AppManager.DDTUscita;

            _causale = causale;
            _isservizio = IsServizio;
            _selection = false;
            if (IsServizio)
                ItemsListView.ItemsSource = viewModel.ItemsFiltered[(int)_causale].Where(o => o.IsServizio == true);
            else
                ItemsListView.ItemsSource = viewModel.ItemsFiltered[(int)_causale];

            this.AddCommonToolbar();

            // The page title is the enum name split into words by SplitCamelCase.
            Title = causale.ToString().SplitCamelCase();
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            DocumentoUscita item = args.SelectedItem as DocumentoUscita;

            if (item == null)
                return;

            if (_selection)
            {
                MessagingCenter.Send<DocumentoUscita>(item, "SelectDocUscita");

                await Navigation.PopAsync();
            }
            else
            {
                // Any document in ItemsFiltered[3] whose Riferiti contains this DDT's Id blocks
                // editing, except on an Amministrativa workstation; the selection is cleared first
                // so the same row can be tapped again.
                if (item.Causale == CausaleDocumentoUscita.DDT)
                {
                    DocumentoUscita fattura = AppManager.DDTUscita.ItemsFiltered[3].FirstOrDefault(o => o.Riferiti.Contains(item.Id));

                    if (fattura != null && AppManager.Postazione != TipoPostazione.Amministrativa)
                    {
                        ItemsListView.SelectedItem = null;

                        await DisplayAlert("Modifica non supportata", "Non è possibile modificare un DDT già fatturato!", "OK");

                        return;
                    }
                }

                // The editor gets the document returned by GetItemAsync for the Id, not the list
                // row object itself.
                await this.Navigation.PushAsync(new NewDocUscitaTabbedPage(await AppManager.DDTUscita.GetItemAsync(item.Id)));

                //Manually deselect item
                ItemsListView.SelectedItem = null;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Loading starts only the first time: the list is empty, no load has completed and
            // none is running. Later visits keep the existing items.
            if (viewModel.Items.Count == 0 && viewModel.LoadComplete == false && viewModel.IsBusy == false)
                viewModel.LoadItemsCommand.Execute(null);

            // Null arguments are fine because the handler reads only searchbar1.Text; this rebinds
            // the list so it matches the current search text.
            SearchBar_TextChanged(null, null);
        }

        void Filter()
        {
            // Only reached with non-empty text, so ToLower is safe here. Lower-casing both sides
            // makes the match case-insensitive, and null Text or Description count as empty
            // strings.
            string filter = searchbar1.Text.ToLower();

            // The same three cases as SearchBar_TextChanged: a causale with service-only
            // documents, a causale with all documents, or no causale and the full Items list.
            if (_causale != default(CausaleDocumentoUscita))
                if (_isservizio)
                {
                    var ddt = viewModel.ItemsFiltered[(int)_causale].Where(o => o.IsServizio == true && ((o.Text ?? "").ToLower().Contains(filter) || (o.Description ?? "").ToLower().Contains(filter)));

                    ItemsListView.ItemsSource = ddt;
                }
                else
                {
                    var ddt = viewModel.ItemsFiltered[(int)_causale].Where(o => ((o.Text ?? "").ToLower().Contains(filter) || (o.Description ?? "").ToLower().Contains(filter)));

                    ItemsListView.ItemsSource = ddt;
                }
            else
            {
                var ddt = viewModel.Items.Where(o => (o.Text ?? "").ToLower().Contains(filter) || (o.Description ?? "").ToLower().Contains(filter));

                ItemsListView.ItemsSource = ddt;
            }
        }

        async void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            Button button = sender as Button;
            DocumentoUscita documento = button.BindingContext as DocumentoUscita;

            if (documento == null)
                return;

            // Opens the editor directly for the row's document, reloaded by Id, with no check for
            // ItemsFiltered[3] references.
            await this.Navigation.PushAsync(new NewDocUscitaTabbedPage(await AppManager.DDTUscita.GetItemAsync(documento.Id)));

            //Manually deselect item
            ItemsListView.SelectedItem = null;
        }

        async void Button_Clicked_1(System.Object sender, System.EventArgs e)
        {
            Button button = sender as Button;
            DocumentoUscita documento = button.BindingContext as DocumentoUscita;

            if (documento == null)
                return;

            // Nothing is removed unless the user picks "Elimina"; "Annulla" returns false and
            // leaves the document in place.
            bool answer = await DisplayAlert("Eliminazione", "Eliminare l'oggetto selezonato?", "Elimina", "Annulla");

            if (answer)
            {
                AppManager.DDTUscita.EliminaDocumento(documento);
            }
        }

        async void ToolbarItem_Clicked(System.Object sender, System.EventArgs e)
        {
            // Only the refresh toolbar item reloads; any other toolbar item wired to this handler
            // does nothing.
            if (aggiorna == sender)
                viewModel.LoadItemsCommand.Execute(null);
        }

        void SearchBar_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(searchbar1.Text))
            {
                if (_causale != default(CausaleDocumentoUscita) && _isservizio)
                    ItemsListView.ItemsSource = viewModel.ItemsFiltered[(int)_causale].Where(o => o.IsServizio == true);
                else if (_causale != default(CausaleDocumentoUscita))
                    ItemsListView.ItemsSource = viewModel.ItemsFiltered[(int)_causale];
                else
                    ItemsListView.ItemsSource = viewModel.Items;
            }
            else
            {
                Filter();
            }
        }

        async void Button_Clicked_2(System.Object sender, System.EventArgs e)
        {
            Button button = sender as Button;
            DocumentoUscita documento = button.BindingContext as DocumentoUscita;

            if (documento == null)
                return;

            Contatto contatto = null;
            // The first contact of the customer is passed to the print service, or null when the
            // customer has none.
            if (documento.Cliente.Contatti.Count > 0)
                contatto = documento.Cliente.Contatti[0];

            await DependencyService.Get<IStampa>().Stampa(documento, contatto, this);
        }

        async void Button_Clicked_3(System.Object sender, System.EventArgs e)
        {
            Button button = sender as Button;
            DocumentoUscita documento = button.BindingContext as DocumentoUscita;

            if (documento == null)
                return;

            // Only Ricevuta documents can be sent to the receipt printer; every other causale
            // returns silently.
            if (documento.Causale != CausaleDocumentoUscita.Ricevuta)
                return;

            bool answer = await DisplayAlert("Stampa scontrino", $"Salvare e stampare lo scontrino pari a {documento.Totale:c}? L'operazione non potrà essere annullata.", "Procedi", "Annulla");

            if (!answer)
                return;

            // Each pesata's lot is swapped for the matching LottoOrdinato instance with the same
            // lot Id and Netto. A match is removed from the copy so it is used only once: with two
            // identical ordered lots, two pesata lots take one each and a third stays as it was.
            // Looping over ToList copies allows pes.Lotti to change during the loop.
            var caricati = documento.LottiOrdinati.ToList();

            foreach (var pes in documento.Pesate)
            {
                foreach (LottoOrdinato loto in pes.Lotti.ToList())
                {
                    LottoOrdinato posto = caricati.FirstOrDefault(o => o.Lotto.Id == loto.Lotto.Id && o.Netto == loto.Netto);

                    if (posto != null)
                    {
                        caricati.Remove(posto);

                        pes.Lotti.Remove(loto);
                        pes.Lotti.Add(posto);
                    }
                }
            }

            TcpClient client = new TcpClient();
            NetworkStream stream = null;
            try
            {
                IPEndPoint ep = new IPEndPoint(IPAddress.Parse(AppManager.PRINTER_IP), 9101);

                await client.ConnectAsync(ep);

                stream = client.GetStream();

                if (stream.CanWrite)
                {
                    string comando = "";

                    foreach (LottoOrdinato lotto in documento.LottiOrdinati)
                    {
                        // One command line per ordered lot; "**%**" marks where the article
                        // description goes.
                        comando = $"3/S/**%**//{lotto.NumeroColli}/{lotto.Prezzo}/3/{lotto.Lotto.CodiceIVA.Codice}/";

                        // Commas from culture-formatted numbers become dots. This runs before the
                        // description is inserted, so commas inside the description are kept.
                        comando = comando.Replace(',', '.');

                        // The +5 undoes the length of the five-character placeholder. For example,
                        // with PRINTER_LEN 40 and a 30-character command, manca is 15, so at most
                        // 15 description characters are kept and the final line is no longer than
                        // 40.
                        int manca = AppManager.PRINTER_LEN - comando.Length + 5;

                        if (lotto.Lotto.DescArticolo.Length > manca)
                            comando = comando.Replace("**%**", lotto.Lotto.DescArticolo.Substring(0, manca));
                        else
                            comando = comando.Replace("**%**", lotto.Lotto.DescArticolo);

                        // ToBuffer yields one byte per character, so comando.Length equals the
                        // buffer length. The task waits 400 ms after each line before writing the
                        // next.
                        await stream.WriteAsync(ToBuffer(comando), 0, comando.Length);
                        await Task.Delay(400);
                    }

                    // Closing line sent after all lot lines.
                    comando = "5/1/0////PC/";

                    await stream.WriteAsync(ToBuffer(comando), 0, comando.Length);
                }

                // One batch of the printer's reply is read and written to the console only; its
                // content does not affect whether the receipt is flagged.
                if (stream.CanRead)
                {
                    // Buffer to store the response bytes.
                    var buffer = new byte[1204];

                    // Read the first batch of the tcp server response bytes.
                    int len = await stream.ReadAsync(buffer, 0, 1024);
                    string sb = FromBuffer(buffer, len);

                    System.Console.WriteLine(sb);
                }
            }
            catch (Exception ee)
            {
                // Any failure, including a parse error on PRINTER_IP or a character that ToBuffer
                // cannot convert, is sent as an "Error" message. The method returns before the
                // document is flagged.
                MessagingCenter.Send(ee, "Error");
                return;
            }
            finally
            {
                // The finally block runs on both success and error, so the socket and stream are
                // released either way.
                stream?.Close();
                stream?.Dispose();

                client.Close();
                client.Dispose();
            }

            // The receipt is flagged and saved only after the socket is closed; if connecting or
            // writing fails, the error is shown, the document stays unflagged and can be sent
            // again.
            documento.ScontrinoFatto = true;

            AppManager.DDTUscita.SalvaDocumento(documento);
        }

        static byte[] ToBuffer(string comando)
        {
            // Each character becomes a single byte; Convert.ToByte throws OverflowException for
            // characters above 255.
            var result = new byte[comando.Length];

            for (int i = 0; i < comando.Length; i++)
            {
                result[i] = System.Convert.ToByte(comando[i]);
            }
            
            return result;
        }

        static string FromBuffer(byte[] result, int len)
        {
            // Each of the first len bytes maps to the character with the same code, which reverses
            // ToBuffer.
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < len; i++)
            {
                sb.Append(System.Convert.ToChar(result[i]));
            }

            return sb.ToString();
        }
    }
}
