/*
 * Lays out outgoing documents as printable page grids and then opens `da` through the parent's
 * navigation. For each DocumentoUscita in the input it stacks header blocks, a table of lot or
 * service rows, totals, transport data and legal wording into a Grid. It measures each part
 * against a fixed 760 by 1056 page to decide where the row table must break onto a continuation
 * page. Every finished page is appended to the shared _elementsstoPrint list, which is cleared
 * once at the start, so the pages of several documents follow one another. Before navigating it
 * also sets the shared fields landscape, primavolta, _destinatario, _nomedoc, docnum and
 * _numcopie.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrivoTia.Services;
using BrivoTia.Services.Database;
using BrivoTia.UserControls;
using BrivoTia.Models.Documenti;
using BrivoTia.Models;
using BrivoTia.UWP.Print;
using Windows.Foundation;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace BrivoTia.UWP
{
    public partial class PrintPage : IStampa
    {
        /// <summary>
        /// Always returns true: early exits, normal completion and caught exceptions all end with
        /// true, so the result does not tell success from failure. senditems is not read here.
        /// </summary>
        public async Task<bool> Stampa(Item[] items, List<DocumentoBase> senditems = null, Item destinatario = null)
        {
            // These shared fields are reset on every call so nothing from an earlier print carries
            // over; _nomedoc stays null unless a DocumentoUscita is found.
            landscape = false;
            primavolta = false;
            _destinatario = destinatario;
            _nomedoc = null;
            try
            {
                AppManager.Logger.Log(LogLevel.Debug, "StampaPage", $"Enter Stampa");

                // Cleared once before the loop, not per item, so with several documents the list
                // holds all their pages in order.
                _elementsstoPrint.Clear();
                // Passed to every AddHeaderLotti and AddLotto call below; it is never reassigned
                // in this method, so it stays false.
                bool countIsOdd = false;
                foreach (Item item in items)
                {
                    // Exact type test: items of any other type, subclasses of DocumentoUscita
                    // included, are skipped and produce no page.
                    if (item.GetType() == typeof(DocumentoUscita))
                    {
                        DocumentoUscita d = item as DocumentoUscita;
                        if (d == null)
                            return true;
                        // The name is built from the split causale, the date parts and the number;
                        // month and day are not zero-padded, so month 3 gives -3- rather than
                        // -03-.
                        _nomedoc = $"{d.Causale.ToString().SplitCamelCase()}-{d.Data.Year}-{d.Data.Month}-{d.Data.Day}.{d.Numero}.pdf";

                        // When the recipient's Nome is ESPORTAPDF, the document number is kept in
                        // docnum, and if a file named after it already exists in the app's local
                        // folder the whole method returns at once, skipping later items and the
                        // navigation.
                        if (destinatario != null && destinatario.Nome == "ESPORTAPDF")
                        {
                            docnum = d.Numero;
                            //Exist File
                            StorageFolder pickerFolder = ApplicationData.Current.LocalFolder;

                            if ((await pickerFolder.TryGetItemAsync($"{docnum}.pdf")) != null)
                                return true;
                        }
                        else
                            docnum = 0;
                        // A negative total ends the whole call after the alert: no page is built
                        // for this or later items and the navigation does not happen, though pages
                        // already built stay in _elementsstoPrint.
                        if (d.Totale < 0)
                        {
                            await da.DisplayAlert("Stampa",
                                "Impossibile stampare il documento. Controllare l'importo totale!", "Ok");
                            return true;
                        }
                        // Reset to a single copy for each document.
                        _numcopie = 1;
                        SolidColorBrush gray100 = new SolidColorBrush(Colors.DarkGray);
                        SolidColorBrush graylessthantwenty =
                            new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        SolidColorBrush white = new SolidColorBrush(Colors.White);
                        // The document object itself is changed here: its Fornitore is overwritten
                        // from the AZIENDA setting before any header is built from it.
                        d.Fornitore = AppManager.Impostazioni.GetImpostazione<Fornitore>("AZIENDA");
                        Grid grd = new Grid();
                        // Page grid with one star column, fixed padding and row spacing; the same
                        // setup is repeated for each continuation page further down.
                        grd.Padding = new Thickness(30, 30, 30, 40);
                        grd.RowSpacing = 8;
                        grd.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });


                        // r is the next free row index in the page grid; each block placed with
                        // r++ takes one row.
                        int r = 0;


                        // Header blocks by causale: RIMBORSO gets GetIntestazione plus
                        // GetIntestazioneRicevutaFiscale, every other causale except ORDINE gets
                        // GetIntestazione plus GetIntestazioneDocumentoUscita, and ORDINE gets no
                        // header rows at all.
                        if (d.Causale == CausaleDocumentoUscita.RIMBORSO)
                        {

                            grd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                            Grid intestazione = PageToPrint.GetIntestazione(d, gray100);
                            grd.Children.Add(intestazione);
                            Grid.SetColumn(intestazione, 0);
                            Grid.SetRow(intestazione, r++);

                            grd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                            Grid sottointestazione = PageToPrint.GetIntestazioneRicevutaFiscale(d, gray100);
                            grd.Children.Add(sottointestazione);
                            Grid.SetColumn(sottointestazione, 0);
                            Grid.SetRow(sottointestazione, r++);

                            intestazione = null;
                            sottointestazione = null;
                        }
                        else if (d.Causale != CausaleDocumentoUscita.ORDINE)
                        {

                            grd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                            Grid intestazione = PageToPrint.GetIntestazione(d, gray100);
                            grd.Children.Add(intestazione);
                            Grid.SetColumn(intestazione, 0);
                            Grid.SetRow(intestazione, r++);

                            grd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                            Grid sottointestazione = PageToPrint.GetIntestazioneDocumentoUscita(d, gray100);
                            grd.Children.Add(sottointestazione);
                            Grid.SetColumn(sottointestazione, 0);
                            Grid.SetRow(sottointestazione, r++);
                            // Only DDT, DIRELAB and VENDITARAPIDA add the third header block from
                            // GetSottointestazione.
                            if (d.Causale == CausaleDocumentoUscita.DDT || d.Causale == CausaleDocumentoUscita.DIRELAB || d.Causale == CausaleDocumentoUscita.VENDITARAPIDA )
                            {
                                grd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                Grid row = PageToPrint.GetSottointestazione(d, gray100);
                                grd.Children.Add(row);
                                Grid.SetColumn(row, 0);
                                Grid.SetRow(row, r++);
                                row = null;
                            }
                            intestazione = null;
                            sottointestazione = null;
                        }
                        // Fixed page size used for every measurement; available starts as the
                        // height left after the headers and shrinks by each block that must share
                        // the last page. E.g. headers measuring 250 leave 1056 − 250 = 806.
                        Size s = new Size(760, 1056);
                        grd.Measure(s);
                        double available = s.Height - grd.DesiredSize.Height;

                        // Totals, and below them transport and wording, are measured now but
                        // placed only after the row table, on the final page.
                        Grid totali = PageToPrint.GetTotali(d, gray100, graylessthantwenty);
                        totali.Measure(s);
                        available -= totali.DesiredSize.Height;


                        // Starts as an empty grid and is only replaced, measured and later placed
                        // for FATTURA or DDT documents that are not services.
                        Grid trasporto = new Grid();
                        if (!d.IsServizio)
                        {
                            if (d.Causale == CausaleDocumentoUscita.FATTURA || d.Causale == CausaleDocumentoUscita.DDT )
                            {
                                trasporto = PageToPrint.GetTrasporto(d, gray100, graylessthantwenty);
                                trasporto.Measure(s);
                                available -= trasporto.DesiredSize.Height;
                            }
                        }


                        // Same pattern as transport: an empty grid unless the wording applies to
                        // this document.
                        Grid dicitura = new Grid();
                        // The legal wording is left out for ORDINE, on the first page and on
                        // continued ones alike, as it is never placed for it.
                        if (d.Causale != CausaleDocumentoUscita.ORDINE &&
                        d.Causale != CausaleDocumentoUscita.RIMBORSO &&
                        !d.IsServizio)
                        {
                            dicitura = PageToPrint.GetDicitura(gray100);
                            dicitura.Measure(s);
                            available -= dicitura.DesiredSize.Height;
                        }
                        // Fixed 30-unit margin. Continuing the example, with totals 150, transport
                        // 100 and wording 60, available becomes 806 − 150 − 100 − 60 − 30 = 466
                        // for the row table.
                        available -= 30;

                        // headerLotti is the row table; AddHeaderLotti fills its header rows, and
                        // rc, the next row index, starts right after them.
                        Grid headerLotti = new Grid();
                        // colore2 alternates the row background between the light gray and white
                        // brushes, starting with white.
                        bool colore2 = false;
                        PageToPrint.AddHeaderLotti(d, headerLotti, gray100, graylessthantwenty, countIsOdd);
                        int rc = headerLotti.RowDefinitions.Count;

                        List<LottoOrdinato> iLots = new List<LottoOrdinato>();


                        // Row source by kind: DIRELAB groups lots under a marker row for each
                        // referenced DDT, services are converted into LottoOrdinato rows, and
                        // anything else uses its lots as they are.
                        if (d.Causale == CausaleDocumentoUscita.DIRELAB)
                        {
                            // References that GetItem does not find are skipped, and lots whose
                            // Link matches no found reference are not listed.
                            foreach (string idRif in d.Riferiti)
                            {
                                DocumentoUscita riferimento = AppManager.DDTUscita.GetItem(idRif);
                                if (riferimento != null)
                                {
                                    // Marker row with Id ddt whose description names the
                                    // referenced document's number and date.
                                    iLots.Add(new LottoOrdinato { Id = "ddt", Description = $"D.d.t. n. {riferimento.NumeroDocumento} del {riferimento.Data:d}" });
                                    iLots.AddRange(d.LottiOrdinati.Where(o => o.Link == riferimento.Id));
                                }
                            }
                        }
                        else if (d.IsServizio)
                        {
                            foreach (Servizio serv in d.Servizi)
                            {
                                // Service fields are mapped onto a LottoOrdinato so AddLotto can
                                // draw them: Quanto goes to NumeroColli, Imponibile to Netto and
                                // the CodiceIVA code to IdOperazione.
                                iLots.Add(new LottoOrdinato { Description = serv.Descrizione, Text = serv.Codice, Prezzo = serv.Prezzo, NumeroColli = serv.Quanto, Netto = serv.Imponibile, Id = "", IdOperazione = serv.CodiceIVA.Codice });
                            }
                        }
                        else
                            iLots.AddRange(d.LottiOrdinati);

                        // One pass more than there are rows, so the overflow test also runs after
                        // the last row is added.
                        for (int x = 0; x <= iLots.Count; x++)
                        {
                            // ElementAtOrDefault gives null on the extra pass where x equals the
                            // count; ordlot is reassigned from iLots before any use.
                            LottoOrdinato ordlot = iLots.ElementAtOrDefault(x);
                            headerLotti.Measure(s);
                            // The table already overflows the space left, so this page is closed
                            // and the rows continue on a new one. On the extra pass this catches a
                            // table that overflowed with its last row; the final page then holds
                            // only headers, an empty table and the closing blocks.
                            if (headerLotti.DesiredSize.Height > available)
                            {
                                // This page will not carry totals, transport or wording, so the
                                // space is recomputed from the headers and table alone, and rows
                                // are packed while more than 90 remain. E.g. headers 250 and table
                                // 650 leave 1056 − 250 − 650 = 156, so one more row is added and
                                // measured again.
                                available = s.Height - grd.DesiredSize.Height - headerLotti.DesiredSize.Height;
                                while (available > 90 && x < iLots.Count)
                                {
                                    ordlot = iLots[x];
                                    if (colore2)
                                        PageToPrint.AddLotto(d, ordlot, headerLotti, rc++, gray100, graylessthantwenty, countIsOdd);
                                    else
                                        PageToPrint.AddLotto(d, ordlot, headerLotti, rc++, gray100, white, countIsOdd);

                                    colore2 = !colore2;

                                    // x moves past each packed row, so after the while it points
                                    // to the first row not yet placed, which the check further
                                    // down adds to the new page's table.
                                    x++;
                                    headerLotti.Measure(s);
                                    available = s.Height - grd.DesiredSize.Height - headerLotti.DesiredSize.Height;
                                }
                                // Closes the table on this page with its footer at row rc.
                                PageToPrint.AddFooterLotti(headerLotti, rc, gray100);


                                // The table gets a star row, so it takes the height the Auto rows
                                // leave.
                                grd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                                grd.Children.Add(headerLotti);
                                Grid.SetColumn(headerLotti, 0);
                                Grid.SetRow(headerLotti, r++);


                                grd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                // Small red note marking that the list goes on.
                                TextBlock cl = new TextBlock { Text = "continua nella pagina successiva ...", FontSize = 8, TextAlignment = TextAlignment.Right, Foreground = new SolidColorBrush(Colors.Red) };
                                grd.Children.Add(cl);
                                Grid.SetColumn(cl, 0);
                                Grid.SetRow(cl, r++);

                                grd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                // Page number is the count of finished pages plus one; it is
                                // placed at r without incrementing, as it is the last row.
                                TextBlock cl2 = new TextBlock { Text = $"Pag. {_elementsstoPrint.Count + 1}", FontSize = 10, TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Bottom };
                                grd.Children.Add(cl2);
                                Grid.SetColumn(cl2, 0);
                                Grid.SetRow(cl2, r);

                                // The full page is stored and a fresh grid is built with the same
                                // padding, column and header blocks as the first page.
                                _elementsstoPrint.Add(grd);
                                grd = new Grid();
                                grd.Padding = new Thickness(30, 30, 30, 40);
                                grd.RowSpacing = 8;
                                grd.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });


                                r = 0;


                                if (d.Causale == CausaleDocumentoUscita.RIMBORSO)
                                {

                                    grd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    Grid intestazione = PageToPrint.GetIntestazione(d, gray100);
                                    grd.Children.Add(intestazione);
                                    Grid.SetColumn(intestazione, 0);
                                    Grid.SetRow(intestazione, r++);

                                    grd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    Grid sottointestazione = PageToPrint.GetIntestazioneRicevutaFiscale(d, gray100);
                                    grd.Children.Add(sottointestazione);
                                    Grid.SetColumn(sottointestazione, 0);
                                    Grid.SetRow(sottointestazione, r++);

                                    intestazione = null;
                                    sottointestazione = null;
                                }
                                else if (d.Causale != CausaleDocumentoUscita.ORDINE)
                                {

                                    grd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    Grid intestazione = PageToPrint.GetIntestazione(d, gray100);
                                    grd.Children.Add(intestazione);
                                    Grid.SetColumn(intestazione, 0);
                                    Grid.SetRow(intestazione, r++);

                                    grd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    Grid sottointestazione = PageToPrint.GetIntestazioneDocumentoUscita(d, gray100);
                                    grd.Children.Add(sottointestazione);
                                    Grid.SetColumn(sottointestazione, 0);
                                    Grid.SetRow(sottointestazione, r++);
                                    if (d.Causale == CausaleDocumentoUscita.DDT || d.Causale == CausaleDocumentoUscita.DIRELAB || d.Causale == CausaleDocumentoUscita.VENDITARAPIDA)
                                    {
                                        grd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                        Grid row = PageToPrint.GetSottointestazione(d, gray100);
                                        grd.Children.Add(row);
                                        Grid.SetColumn(row, 0);
                                        Grid.SetRow(row, r++);
                                        row = null;
                                    }
                                    intestazione = null;
                                    sottointestazione = null;
                                }
                                // The continuation page must again reserve space for totals,
                                // transport and wording, since it may turn out to be the last one.
                                grd.Measure(s);
                                available = s.Height - grd.DesiredSize.Height;

                                totali = PageToPrint.GetTotali(d, gray100, graylessthantwenty);
                                totali.Measure(s);
                                available -= totali.DesiredSize.Height;


                                trasporto = new Grid();
                                if (!d.IsServizio)
                                {
                                    if (d.Causale == CausaleDocumentoUscita.FATTURA || d.Causale == CausaleDocumentoUscita.DDT )
                                    {
                                        trasporto = PageToPrint.GetTrasporto(d, gray100, graylessthantwenty);
                                        trasporto.Measure(s);
                                        available -= trasporto.DesiredSize.Height;
                                    }
                                }

                                if (!d.IsServizio)
                                {
                                    if (d.Causale != CausaleDocumentoUscita.ORDINE && d.Causale != CausaleDocumentoUscita.RIMBORSO)
                                    {
                                        dicitura = PageToPrint.GetDicitura(gray100);
                                        dicitura.Measure(s);
                                        available -= dicitura.DesiredSize.Height;
                                    }
                                }

                                available -= 30;

                                // New empty table with its own header rows, white as the first row
                                // color and rc reset after the header rows.
                                headerLotti = new Grid();
                                colore2 = false;
                                PageToPrint.AddHeaderLotti(d, headerLotti, gray100, graylessthantwenty, false);
                                rc = headerLotti.RowDefinitions.Count;

                            }
                            // Adds the current row unless this is the extra pass; right after a
                            // page break it becomes the first row of the new table.
                            if (x < iLots.Count)
                            {
                                ordlot = iLots[x];
                                if (colore2)
                                    PageToPrint.AddLotto(d, ordlot, headerLotti, rc++, gray100, graylessthantwenty, countIsOdd);
                                else
                                    PageToPrint.AddLotto(d, ordlot, headerLotti, rc++, gray100, white, countIsOdd);

                                colore2 = !colore2;
                            }
                        }
                        // Final page: the last table is closed and placed, then the totals, the
                        // transport block and the wording follow under the same conditions used
                        // when they were measured.
                        PageToPrint.AddFooterLotti(headerLotti, rc, gray100);

                        grd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                        grd.Children.Add(headerLotti);
                        Grid.SetColumn(headerLotti, 0);
                        Grid.SetRow(headerLotti, r++);

                        grd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                        grd.Children.Add(totali);
                        Grid.SetColumn(totali, 0);
                        Grid.SetRow(totali, r++);
                        if (!d.IsServizio)
                        {
                            if (d.Causale == CausaleDocumentoUscita.FATTURA || d.Causale == CausaleDocumentoUscita.DDT )
                            {
                                grd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                grd.Children.Add(trasporto);
                                Grid.SetColumn(trasporto, 0);
                                Grid.SetRow(trasporto, r++);
                            }
                        }
                        if (!d.IsServizio)
                        {
                            if (d.Causale != CausaleDocumentoUscita.ORDINE &&
                                d.Causale != CausaleDocumentoUscita.RIMBORSO)
                            {
                                grd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                grd.Children.Add(dicitura);
                                Grid.SetColumn(dicitura, 0);
                                Grid.SetRow(dicitura, r++);
                            }
                        }
                        grd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                        // Last page number, counted the same way as on continuation pages.
                        TextBlock cl3 = new TextBlock { Text = $"Pag. {_elementsstoPrint.Count + 1}", FontSize = 10, TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Bottom };
                        grd.Children.Add(cl3);
                        Grid.SetColumn(cl3, 0);
                        Grid.SetRow(cl3, r);

                        _elementsstoPrint.Add(grd);
                    }
                }
                AppManager.Logger.Log(LogLevel.Debug, "StampaPage", $"Pre navigate");

                // Reached only when no early return happened, with every page already in
                // _elementsstoPrint.
                await parent.Navigation.PushAsync(da);

            }
            catch (Exception ex)
            {
                // Any exception is posted through Xamarin.Forms MessagingCenter with the message
                // name Error and the exception as sender, and is not rethrown; pages built before
                // the failure stay in the list.
                Xamarin.Forms.MessagingCenter.Send(ex, "Error");
            }

            return true;
        }



    }
}
