/*
 * Edits one outgoing document (DocumentoUscita), either new or existing, and saves, prints or
 * sends it to a receipt printer from the toolbar. The page binds to itself, so the Is…Selectable
 * flags and CausaleNomi drive the XAML while edits go straight into Item. Before every save,
 * PreparaPesate relinks each weighing's lots to the matching objects in Item.LottiOrdinati.
 * Customer choice and weighing edits happen on pushed pages that report back through
 * MessagingCenter or the OnEditPesata event, and each report ends in OnPropertyChanged("Item") to
 * refresh the bindings.
 */
using BrivoTia.Models;
using BrivoTia.Models.Documenti;
using BrivoTia.Services;
using BrivoTia.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using WooCommerceNET.WooCommerce.v3;
using Xamarin.Forms;

namespace BrivoTia.Views
{
    public partial class NewDocUscitaPage : ContentPage, ICleanUp
    {
        public DocumentoUscita Item { get; set; }

        /// <summary>
        /// Stays false until the end of each constructor, so a Causale picker event raised while
        /// the page is being built does not renumber an existing, non-new document.
        /// </summary>
        private bool recalcnumber = false;
        public NewDocUscitaPage()
        {
            InitializeComponent();
            Item = new DocumentoUscita
            {
                Id = Guid.NewGuid().ToString(),
                Data = DateTime.Now,
                Causale = CausaleDocumentoUscita.DDT,
                Nuovo = true,
                DataCreazione = DateTime.Now
            };

            // The number depends on both Causale and year, which is why
            // Picker_SelectedIndexChanged asks for it again when the Causale changes.
            Item.Numero = AppManager.DDTUscita.GetNextNumeroDocumento(Item.Causale,Item.Data.Year);

            BindingContext = this;            
            this.AddCommonToolbar();
            Title = "Generale";
            recalcnumber = true;
        }
        public NewDocUscitaPage(DocumentoUscita doc)
        {
            InitializeComponent();
            Item = doc;
            // The receipt toolbar item is kept only for documents that still have ScontrinoDaFare
            // set.
            if (!doc.ScontrinoDaFare) ToolbarItems.Remove(scontrino);

            BindingContext = this;
            this.AddCommonToolbar();
            Title = "Generale";
            recalcnumber = true;
        }

        public Boolean IsResoSelectable
        {
            get
            {
                // Same condition as IsNota; the two properties are separate bindings for the same
                // case.
                return Item.Causale == CausaleDocumentoUscita.NotaCredito;
            }
        }

        public Boolean IsDDTSelectable
        {
            get
            {
                return (Item.Causale == CausaleDocumentoUscita.FatturaDifferita);
            }
        }

        public Boolean IsPesateSelectable
        {
            get
            {
                // True for DDT, Fattura, CLD and Ricevuta; false for FatturaDifferita and
                // NotaCredito, among others.
                return ((Item.Causale == CausaleDocumentoUscita.DDT || Item.Causale == CausaleDocumentoUscita.Fattura || Item.Causale == CausaleDocumentoUscita.CLD) || Item.Causale == CausaleDocumentoUscita.Ricevuta);
            }
        }
        public Boolean IsNota
        {
            get
            {
                return Item.Causale == CausaleDocumentoUscita.NotaCredito;

            }
        }

        public List<string> CausaleNomi
        {
            get
            {
                // Enum.GetNames returns the names in the order of their underlying values, and
                // SplitCamelCase turns each name into the label the picker shows.
                return Enum.GetNames(typeof(CausaleDocumentoUscita)).Select(b => b.SplitCamelCase()).ToList();
            }
        }

        async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            ToolbarItem tb = sender as ToolbarItem;
            // Dispatches on the toolbar item's Text, so renaming an item in the XAML stops its
            // branch from running.
            if (tb.Text == "Salva")
            {
                string msg = "";

                if (Item.Cliente == null)
                    msg = "Inserire il cliente";

                if (msg != "")
                {
                    await DisplayAlert(" Inserimento dati", msg, "Ok");
                    return;
                }
                PreparaPesate();
                AppManager.DDTUscita.SalvaDocumento(Item);
                await Navigation.PopAsync();
            }
            else
            if (tb.Text == "Stampa")
            {
                string msg = "";

                if (Item.Cliente == null)
                    msg = "Inserire il cliente";

                if (msg != "")
                {
                    await DisplayAlert(" Inserimento dati", msg, "Ok");
                    return;
                }
                PreparaPesate();
                AppManager.DDTUscita.SalvaDocumento(Item);
                Contatto cc = null;
                // Cliente is already known to be non-null here; with an empty Contatti list, cc
                // stays null and Stampa receives null.
                if (Item.Cliente?.Contatti.Count > 0)
                    cc = Item.Cliente.Contatti[0];
                await DependencyService.Get<IStampa>().Stampa(Item, cc, this.Parent as Page);

            }
            else
            if (tb.Text == "Scontrino")
            {
                // The confirmation shows Totale as currency, and the document is saved before any
                // socket work, so a failed connection still leaves it saved.
                bool conferma = await DisplayAlert("Stampa scontrino", string.Format("Salvare e stampare lo scontrino pari a {0:c}? L'operazione non potrà essere annullata.",Item.Totale), "Procedi", "Annulla");
                if (!conferma) return;
                PreparaPesate();
                AppManager.DDTUscita.SalvaDocumento(Item);
                
                TcpClient client = new TcpClient();
                NetworkStream stream = null;
                try
                {
                    IPEndPoint ep = new IPEndPoint(IPAddress.Parse(AppManager.PRINTER_IP), 9101);
                    await client.ConnectAsync(ep);

                    stream = client.GetStream();
                    if (stream.CanWrite)
                    {
                        String comando = "";
                        foreach (LottoOrdinato lotto in Item.LottiOrdinati)
                        {
                            // {0} is not in the format string; the description goes in later
                            // through the **%** placeholder.
                            comando = String.Format("3/S/**%**//{1}/{2}/3/{3}/", lotto.Lotto.DescArticolo, lotto.NumeroColli, lotto.Prezzo, lotto.Lotto.CodiceIVA.Codice);
                            // Runs before the description is inserted, so only the quantity, price
                            // and VAT-code fields get dots in place of commas.
                            comando = comando.Replace(',', '.');
                            // The +5 accounts for the five-character **%** placeholder that the
                            // description replaces. For example, with PRINTER_LEN 40 and a
                            // 25-character command, manca is 20, and after a 20-character
                            // description the line is 25-5+20 = 40 characters long.
                            int manca = AppManager.PRINTER_LEN - comando.Length+5;                        
                            if (lotto.Lotto.DescArticolo.Length > manca)
                                comando = comando.Replace("**%**",lotto.Lotto.DescArticolo.Substring(0,manca));
                            else
                                comando = comando.Replace("**%**", lotto.Lotto.DescArticolo);

                            // ToBuffer produces exactly one byte per character, so comando.Length
                            // is also the byte count.
                            await stream.WriteAsync(ToBuffer( comando), 0, comando.Length);

                            await Task.Delay(400);
                        }

                        // Sent once, after all item lines have been written.
                        comando = "5/1/0////PC/";
                        await stream.WriteAsync(ToBuffer(comando), 0, comando.Length);
                    }


                    if (stream.CanRead)
                    {
                        Byte[] result = new byte[1204];
                        // A single read of at most 1024 bytes; the reply is only written to the
                        // console and does not affect the outcome.
                        Int32 len = await stream.ReadAsync(result, 0, 1024);

                        String responseData = FromBuffer(result, len);

                        Console.WriteLine(responseData);

                    }
                }
                catch (Exception ee)
                {
                    // Errors go to MessagingCenter under "Error", and the return skips marking the
                    // receipt as done. The finally block still runs.
                    MessagingCenter.Send(ee, "Error");
                    return;
                }
                finally
                {
                    stream?.Close();
                    stream?.Dispose();
                    client.Close();
                    client.Dispose();
                }

                // Set only after the socket work has finished. If the connect or a write fails,
                // the error is shown and the document stays saved from above but is not marked
                // as done.
                Item.ScontrinoFatto = true;
                AppManager.DDTUscita.SalvaDocumento(Item);
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Convert.ToByte throws OverflowException for any character above 255, so such a
        /// description ends in the catch block of the receipt branch.
        /// </summary>
        private static Byte[] ToBuffer(String comando)
        {
            Byte[] fuori = new Byte[comando.Length];
            for (int i = 0; i < comando.Length; i++)
            {
                fuori[i] = Convert.ToByte(comando[i]);
            }
            return fuori;
        }

        /// <summary>
        /// Maps each of the first len bytes to the character with the same code.
        /// </summary>
        private static String FromBuffer(Byte[] result, Int32 len)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < len; i++)
            {
                sb.Append(Convert.ToChar(result[i]));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Swaps each lot in every weighing for an ordered lot with the same Lotto.Id and Netto, so
        /// weighings and LottiOrdinati share the same objects. FatturaDifferita documents are left
        /// untouched.
        /// </summary>
        private void PreparaPesate()
        {
            if (Item.Causale == CausaleDocumentoUscita.FatturaDifferita)
                return;
            List<LottoOrdinato> disponibili = Item.LottiOrdinati.ToList();
            foreach (Pesata p in Item.Pesate)
            {
                // Iterates over a ToList copy because p.Lotti is changed inside the loop.
                foreach (LottoOrdinato l in p.Lotti.ToList())
                {
                    LottoOrdinato candidato = disponibili.FirstOrDefault(o => o.Lotto.Id == l.Lotto.Id && o.Netto == l.Netto);
                    if (candidato != null)
                    {
                        // Removing the match means each ordered lot is used at most once. For
                        // example, if two weighed lots share an id and net weight but only one
                        // ordered lot matches, the second weighed lot stays as it was.
                        disponibili.Remove(candidato);
                        p.Lotti.Remove(l);
                        p.Lotti.Add(candidato);
                    }
                }
            }

        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            LottoOrdinato item = args.SelectedItem as LottoOrdinato;
            if (item == null)
                return;
            // For NotaCredito this returns early and leaves the list selection in place;
            // FatturaDifferita skips the weighing editor and only clears the selection.
            if (Item.Causale == CausaleDocumentoUscita.NotaCredito)
                return;
            if (Item.Causale != CausaleDocumentoUscita.FatturaDifferita)
            {
                // This is null when no weighing holds the selected lot; there is then no weighing
                // to edit.
                Pesata pes = Item.Pesate.FirstOrDefault(o => o.Lotti.FirstOrDefault(a => a.Id == item.Id) != null);
                if (pes == null)
                    return;
                List<LottoOrdinato> caricati = Item.LottiOrdinati.ToList();
                // The page edits the result of BinaryClone and not the weighing held in
                // Item.Pesate; the callback below puts the edited version back.
                pes = Serializzatore<Pesata>.BinaryClone(pes);
                foreach (LottoOrdinato l in pes.Lotti.ToList())
                {
                    // Same relinking as PreparaPesate, done on the cloned weighing before it is
                    // handed to ScaricoPage.
                    LottoOrdinato pad = caricati.FirstOrDefault(o => o.Lotto.Id == l.Lotto.Id && o.Netto == l.Netto);
                    if (pad != null)
                    {
                        caricati.Remove(pad);
                        pes.Lotti.Remove(l);
                        pes.Lotti.Add(pad);
                    }
                }
                ScaricoPage scarico = new ScaricoPage(pes);
                scarico.OnEditPesata += (mittente, select) =>
                  {
                      // The weighing with the same Id is replaced, or the edited one is appended
                      // if none matches. AllineaConPesate then runs, followed by relinking and
                      // saving.
                      Pesata p = Item.Pesate.FirstOrDefault(o => o.Id == select.Id);
                      if (p != null)
                          Item.Pesate.Remove(p);
                      Item.Pesate.Add(select);
                      Item.AllineaConPesate();
                      PreparaPesate();
                      AppManager.DDTUscita.SalvaDocumento(Item);
                      OnPropertyChanged("Item");


                  };
                await Navigation.PushAsync(scarico);
            }
            LottiListView.SelectedItem = null;
        }

        async void Cliente_Clicked(object sender, EventArgs e)
        {
            // This is a one-shot subscription: the handler unsubscribes on its first message, and
            // a null source accepts a Cliente from any sender.
            MessagingCenter.Subscribe<Cliente>(this, "SelectCliente", (Cliente select) =>
            {
                MessagingCenter.Unsubscribe<Cliente>(this, "SelectCliente");
                // Ignores the selection if this page's parent is no longer on the navigation
                // stack.
                if (!Navigation.NavigationStack.Contains(Parent)) return;

                // A null selection keeps the current customer.
                if (select != null)
                    Item.Cliente = select;

                OnPropertyChanged("Item");


            }, null);

            await Navigation.PushAsync(new ClientiPage(true));
        }

        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit in a bound Entry clears the three totals.
            Item.Imponibile = 0;
            Item.IVA = 0;
            Item.Totale = 0;
        }

        private void Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only Fattura and DDT keep a transport setting; every other Causale resets it to
            // Nessuno.
            if (!(Item.Causale == CausaleDocumentoUscita.Fattura || Item.Causale == CausaleDocumentoUscita.DDT))
                Item.DatiSpedizione.Trasporto = Trasporto.Nessuno;                
            OnPropertyChanged("IsDDTSelectable");
            OnPropertyChanged("IsPesateSelectable");
            OnPropertyChanged("IsResoSelectable");
            // A new document is always renumbered; an existing one is renumbered only once
            // construction has finished and set recalcnumber.
            if (Item.Nuovo)
                Item.Numero = AppManager.DDTUscita.GetNextNumeroDocumento(Item.Causale, Item.Data.Year);
            else
            if (recalcnumber)
                Item.Numero = AppManager.DDTUscita.GetNextNumeroDocumento(Item.Causale, Item.Data.Year);
            OnPropertyChanged("Item");
        }

        private void Ste_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            Stepper stepper = sender as Stepper;
            // Only steppers whose BindingContext is a LottoOrdinato have any effect; for that lot,
            // Titolo1 is cleared.
            LottoOrdinato lo = stepper.BindingContext as LottoOrdinato;
            if (lo == null)
                return;
            lo.Titolo1 = "";
            OnPropertyChanged("Item");




        }

        public void CleanUp()
        {
            // Removes a customer subscription that is still pending when the page is left without
            // a selection.
            MessagingCenter.Unsubscribe<Cliente>(this, "SelectCliente");
        }
    }
}
