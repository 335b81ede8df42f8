/*
 * Turns a sales document into a series of fixed-size XAML Grid pages and then shows this page for
 * printing. Stampa first resets the shared static state. It stops early for an export whose file
 * already exists or for a negative total. Each page is a single-column grid of stacked sections:
 * header blocks chosen by causale, a table of item rows and, on the last page only, totals,
 * transport data and a legal note. Item rows are added one at a time, and the table's measured
 * height is checked against the page height left after reserving those closing sections. On
 * overflow the page is closed with a continuation note and a page number, and a new page starts;
 * finished pages collect in a static list before the page is pushed onto the caller's navigation
 * stack.
 */
using BrivoTia.Models;
using BrivoTia.Models.Documenti;
using BrivoTia.Services;
using BrivoTia.UWP.Print;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Graphics.Printing;
using Windows.UI;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Grid = Windows.UI.Xaml.Controls.Grid;
using SolidColorBrush = Windows.UI.Xaml.Media.SolidColorBrush;
using Color = Windows.UI.Color;
using Colors = Windows.UI.Colors;

namespace BrivoTia.UWP
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrintPage : ContentPage, IStampa
    {
        /// <summary>
        /// Holds one Grid per page, in page order. It is cleared at the start of each Stampa call
        /// and grows as pages close. Being static, it is shared by every PrintPage instance.
        /// </summary>
        private static List<Windows.UI.Xaml.UIElement> _elementsstoPrint = new List<Windows.UI.Xaml.UIElement>();

        /// <summary>
        /// Set to the document number on the PDF export path and to 0 otherwise. It is not reset at
        /// the start of a call, so it keeps its earlier value for items that are not
        /// DocumentoUscita.
        /// </summary>
        private static int docnum;
        /// <summary>
        /// File name built from causale, date and number. It is reset to null on each call, so it
        /// stays null when the item is not a DocumentoUscita.
        /// </summary>
        private static string _nomedoc;
        /// <summary>
        /// Copy count, set to 1 only once a document passes the negative-total check; otherwise it
        /// keeps its earlier value.
        /// </summary>
        private static uint _numcopie;
        /// <summary>
        /// Both landscape and primavolta are reset to false at the start of every Stampa call, and
        /// nothing in this method sets them to true.
        /// </summary>
        private static bool landscape;
        private static bool primavolta;

        /// <summary>
        /// Printer chosen by the caller; a Nome of ESPORTAPDF selects the export branch below.
        /// </summary>
        private static PrinterItem _destinatario;

        /// <summary>
        /// Builds the pages for item and then opens this page. It returns true on every path,
        /// including early exits, the alert and caught exceptions, so the result does not separate
        /// success from failure.
        /// </summary>
        public async Task<bool> Stampa(
            Model item,
            StampaUtil.Tipostampa tipodocumento,
            PrinterItem destinatario,
            Xamarin.Forms.Page parent)
        {
            // Static state outlives each call, so it is reset here. docnum and _numcopie are set
            // further down, and only for documents that get that far.
            landscape = false;
            primavolta = false;
            _destinatario = destinatario;
            _nomedoc = null;

            try
            {
                AppManager.Logger.Log(LogLevel.DEBUG, "StampaPage", "Enter Stampa");
                // Clearing first drops any earlier print's pages, so the list only holds pages
                // built by this call.
                _elementsstoPrint.Clear();
                bool flagLotti = false;
                // This is an exact type match, so a subclass of DocumentoUscita builds no pages
                // yet still reaches the navigation below with an empty list. A null item throws at
                // GetType and ends in the catch block.
                if (item.GetType() == typeof(DocumentoUscita))
                {
                    var documento = item as DocumentoUscita;
                    if (documento == null)
                        return true;
                    // Month and day are not zero-padded, so the third month renders as 3. The
                    // document number follows the date after a dot, just before the .pdf
                    // extension.
                    _nomedoc =
                        $"{documento.Causale.ToString().SplitCamelCase()}-{documento.Data.Year}-{documento.Data.Month}-{documento.Data.Day}.{documento.Numero}.pdf";
                    // On the export path the existence check uses the bare number, e.g. 42.pdf for
                    // document 42, in the app's local folder.
                    if (destinatario != null && destinatario.Nome == "ESPORTAPDF")
                    {
                        docnum = documento.Numero;
                        var cartella = Windows.Storage.ApplicationData.Current.LocalFolder;
                        // TryGetItemAsync returns null when no such item exists, so a non-null
                        // result stops the method before any page is built.
                        if (await cartella.TryGetItemAsync($"{docnum}.pdf") != null)
                            return true;
                    }
                    else
                    {
                        docnum = 0;
                    }

                    // A negative total blocks printing with an alert; the method still returns
                    // true and the print page is not opened.
                    if (documento.Totale < 0)
                    {
                        await
                            DisplayAlert("Stampa",
                                "Impossibile stampare il documento. Controllare l'importo totale!", "Ok");
                        return true;
                    }
                    
                    _numcopie = 1;
                    // The first brush is passed to every section builder. Grey and white alternate
                    // as row backgrounds in the item table, and grey is also handed to the totals
                    // and transport builders.
                    var blackFillBrush = new SolidColorBrush(Colors.DarkGray);
                    var greyFillBrush = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                    var whiteFillBrush = new SolidColorBrush(Colors.White);

                    // Writes the company record from settings into the document itself before any
                    // section is built, so the header builders see it; the caller's object is
                    // changed.
                    documento.Fornitore = 
                        AppManager.Impostazioni.GetImpostazione<Fornitore>("AZIENDA");

                    // Page container with one star-width column and a row appended per section.
                    // RowSpacing puts 8 units between sections.
                    var _table = new Grid();
                    _table.Padding = new Windows.UI.Xaml.Thickness(30, 30, 30, 40);
                    _table.RowSpacing = 8;
                    _table.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition
                                                     {
                                                         Width = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Star)
                                                     });

                    // Next free row index in the page grid. Each section takes numero++, and the
                    // page number takes the final value without incrementing.
                    var numero = 0;
                    // Header choice by causale: electronic invoices get the general header plus
                    // the fiscal-receipt sub-header. Fiscal receipts get no header rows at all.
                    // Every other causale gets the general header plus the sales-document
                    // sub-header.
                    if (documento.Causale == CausaleDocumentoUscita.FatturaElettronica)
                    {
                        _table.RowDefinitions.Add(new Windows.UI.Xaml.Controls.RowDefinition
                                                  {
                                                      Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto)
                                                  });
                        var intestazione = PageToPrint.GetIntestazione(documento, blackFillBrush);
                        _table.Children.Add(intestazione);
                        Grid.SetColumn(intestazione, 0);
                        Grid.SetRow(intestazione, numero++);

                        _table.RowDefinitions.Add(new Windows.UI.Xaml.Controls.RowDefinition
                        {
                            Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto)
                        });
                        var sottointestazione = PageToPrint.GetIntestazioneRicevutaFiscale(documento, blackFillBrush);
                        _table.Children.Add(sottointestazione);
                        Grid.SetColumn(sottointestazione, 0);
                        Grid.SetRow(sottointestazione, numero++);
                    }
                    else if (documento.Causale != CausaleDocumentoUscita.RicevutaFiscale)
                    {
                        _table.RowDefinitions.Add(new Windows.UI.Xaml.Controls.RowDefinition
                                                      { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
                        var intestazione = PageToPrint.GetIntestazione(documento, blackFillBrush);
                        _table.Children.Add(intestazione);
                        Grid.SetColumn(intestazione, 0);
                        Grid.SetRow(intestazione, numero++);

                        _table.RowDefinitions.Add(new Windows.UI.Xaml.Controls.RowDefinition
                                                          { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
                        var sottointestazione = PageToPrint.GetIntestazioneDocumentoUscita(documento, blackFillBrush);
                        _table.Children.Add(sottointestazione);
                        Grid.SetColumn(sottointestazione, 0);
                        Grid.SetRow(sottointestazione, numero++);

                        // Invoices, credit notes and proformas add a third header block below the
                        // other two.
                        if (documento.Causale == CausaleDocumentoUscita.Fattura ||
                            documento.Causale == CausaleDocumentoUscita.NotaCredito ||
                            documento.Causale == CausaleDocumentoUscita.Proforma)
                        {
                            _table.RowDefinitions.Add(new Windows.UI.Xaml.Controls.RowDefinition
                                                          { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
                            var sottosottointestazione = PageToPrint.GetSottointestazione(documento, blackFillBrush);
                            _table.Children.Add(sottosottointestazione);
                            Grid.SetColumn(sottosottointestazione, 0);
                            Grid.SetRow(sottosottointestazione, numero++);
                        }

                    }

                    // Every section is measured against this fixed size. Its height of 1056 is the
                    // budget shared by the header, totals, transport block, legal note and item
                    // table.
                    var sizepage = new Windows.Foundation.Size(760, 1056);

                    // Measure must run before DesiredSize is read; here it gives the height of the
                    // header rows alone.
                    _table.Measure(sizepage);
                    // Worked example: a header of 300 leaves 1056 - 300 = 756. Totals of 150 leave
                    // 606, a legal note of 50 leaves 556, and the 30 margin leaves 526 for the
                    // item table on this page.
                    var maxheight = sizepage.Height - _table.DesiredSize.Height; 
                    var totali = PageToPrint.GetTotali(documento, blackFillBrush, greyFillBrush);
                    totali.Measure(sizepage);
                    maxheight = maxheight - totali.DesiredSize.Height;
                    var trasporto = new Grid();
                    // Space for the transport block is reserved only for non-service DDT and
                    // DDTReso documents; the same condition later decides whether the block is
                    // placed on the last page.
                    if (documento.IsServizio == false && (documento.Causale == CausaleDocumentoUscita.DDT || documento.Causale == CausaleDocumentoUscita.DDTReso))
                    {
                        trasporto = PageToPrint.GetTrasporto(documento, blackFillBrush, greyFillBrush);
                        trasporto.Measure(sizepage);
                        maxheight = maxheight - trasporto.DesiredSize.Height;
                    }

                    // The legal note is left out for electronic invoices, fiscal receipts and
                    // service documents, so no space is reserved for it in those cases.
                    var dicitura = new Grid();
                    if (documento.Causale == CausaleDocumentoUscita.FatturaElettronica ||
                        documento.Causale == CausaleDocumentoUscita.RicevutaFiscale ||
                        documento.IsServizio)
                    {
                        //nothing to do
                    }
                    else
                    {
                        dicitura = PageToPrint.GetDicitura(blackFillBrush);
                        dicitura.Measure(sizepage);
                        maxheight = maxheight - dicitura.DesiredSize.Height;
                    }
                    maxheight = maxheight - 30;

                    // Item table for the current page. colore alternates the row background,
                    // starting with white.
                    var _lotti = new Grid();
                    var colore = false;
                    // flagLotti stays false throughout this method, so the header and every row
                    // are built with that flag off.
                    PageToPrint.AddHeaderLotti(documento, _lotti,
                        blackFillBrush, greyFillBrush,
                        flagLotti);

                    // Item rows start right after the header rows that AddHeaderLotti created.
                    var row = _lotti.RowDefinitions.Count;
                    var lotti = new List<LottoOrdinato>();
                    // Invoices list items grouped by delivery note. For each referenced DDT found
                    // in AppManager.DDTUscita, a heading line with Id "ddt" and the note's number
                    // and date comes first, followed by the ordered lots whose NoteLottoGenerate
                    // contains that id. An id that returns null is skipped together with its lots,
                    // and a lot matching two ids appears under both.
                    if (documento.Causale == CausaleDocumentoUscita.Fattura)
                    {
                        foreach(var id in documento.Riferiti)
                        {
                            var riferimento = AppManager.DDTUscita.GetItem(id);
                            if (riferimento != null)
                            {
                                lotti.Add(new LottoOrdinato()
                                          {
                                              Id = "ddt",
                                              Description = $"D.d.t. n. {riferimento.NumeroDocumento} del {riferimento.Data:d}"
                                          });
                                lotti.AddRange(documento.LottiOrdinati.Where(l => l.NoteLottoGenerate.Contains(id)));
                            }
                        }
                    } else if (documento.IsServizio)
                    {
                        // Service documents map each service to a LottoOrdinato so the same row
                        // builder can draw it, with the VAT code carried in IdOperazione.
                        foreach(var servizio in documento.Servizi)
                        {
                            lotti.Add(new LottoOrdinato
                                      {
                                          Prezzo = servizio.Prezzo,
                                          Description = servizio.Descrizione,
                                          Text = servizio.Codice,
                                          NumeroColli = servizio.Quanto,
                                          Netto = servizio.Imponibile,
                                          Id = "",
                                          IdOperazione = servizio.CodiceIVA.Codice
                                      });
                        }
                    }
                    else
                        lotti.AddRange(documento.LottiOrdinati);
                    Windows.UI.Xaml.Controls.TextBlock _num;
                    // One pass more than there are items, so the overflow test also runs after
                    // the last item is added.
                    for (var i = 0;
                             i <= lotti.Count;
                             i++)
                    {
                        // On the extra pass ElementAtOrDefault yields null instead of throwing;
                        // the item is read again by index before any use.
                        var lotto = lotti.ElementAtOrDefault(i);

                        // The table is measured before item i is added, so the test asks whether
                        // the rows already placed have outgrown this page's budget.
                        _lotti.Measure(sizepage);
                        if (_lotti.DesiredSize.Height > maxheight)
                        {
                            // Page break. Totals, transport and legal note go only on the last
                            // page, so their reserve is dropped and the free space becomes page
                            // height minus header and table. With the numbers above and a table of
                            // 540, that gives 1056 - 300 - 540 = 216.
                            maxheight = sizepage.Height - _table.DesiredSize.Height - _lotti.DesiredSize.Height;
                            // Filling goes on one item at a time while more than 90 units remain,
                            // and stops once a row brings the remainder to 90 or below or the
                            // items run out. i advances here, so the outer code resumes at the
                            // first item not yet placed.
                            while (maxheight > 90 && i < lotti.Count)
                            {
                                lotto = lotti[i];
                                if (colore)
                                {
                                    PageToPrint.AddLotto(documento, lotto, _lotti, row++,
                                         blackFillBrush, greyFillBrush,
                                         flagLotti);
                                }
                                else
                                {
                                    PageToPrint.AddLotto(documento, lotto, _lotti, row++,
                                        blackFillBrush, whiteFillBrush,
                                        flagLotti);
                                }
                                colore = !colore;
                                i++;
                                _lotti.Measure(sizepage);
                                maxheight = sizepage.Height - _table.DesiredSize.Height - _lotti.DesiredSize.Height;
                            }

                            // Closes the full page. The footer goes after the last row, the table
                            // sits in a star row that takes the leftover height, and a red
                            // continuation note and the page number follow.
                            PageToPrint.AddFooterLotti(_lotti, row,
                                blackFillBrush);
                            _table.RowDefinitions.Add(new Windows.UI.Xaml.Controls.RowDefinition
                                                          { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Star) });
                            _table.Children.Add(_lotti);
                            Grid.SetColumn(_lotti, 0);
                            Grid.SetRow(_lotti, numero++);

                            _table.RowDefinitions.Add(new Windows.UI.Xaml.Controls.RowDefinition
                                                          { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
                            var testoContinua = new Windows.UI.Xaml.Controls.TextBlock()
                                          {
                                              Text = "continua nella pagina successiva ...",
                                              FontSize = 8,
                                              TextAlignment =
                                                  Windows.UI.Xaml.TextAlignment.Right,
                                              Foreground =
                                                  new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Colors.Red)
                                          };
                            _table.Children.Add(testoContinua);
                            Grid.SetColumn(testoContinua, 0);
                            Grid.SetRow(testoContinua, numero++);

                            _table.RowDefinitions.Add(new Windows.UI.Xaml.Controls.RowDefinition
                                                          { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
                            // The page number is the count of stored pages plus one, read before
                            // this page is added, so the first page reads Pag. 1.
                            _num = new Windows.UI.Xaml.Controls.TextBlock()
                                       {
                                           Text = $"Pag. {(_elementsstoPrint.Count + 1)}",
                                           FontSize = 10,
                                           TextAlignment = Windows.UI.Xaml.TextAlignment.Right,
                                           VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Bottom
                                       };
                            _table.Children.Add(_num);
                            Grid.SetColumn(_num, 0);
                            Grid.SetRow(_num, numero);

                            _elementsstoPrint.Add(_table);

                            // The next page repeats the header by the same causale rules as the
                            // first page.
                            _table = new Grid();
                            _table.Padding = new Windows.UI.Xaml.Thickness(30, 30, 30, 40);
                            _table.RowSpacing = 8;
                            _table.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition
                                                             { Width = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Star) });

                            numero = 0;
                            if (documento.Causale == CausaleDocumentoUscita.FatturaElettronica)
                            {
                                _table.RowDefinitions.Add(new Windows.UI.Xaml.Controls.RowDefinition
                                {
                                    Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto)
                                });
                                var intestazione = PageToPrint.GetIntestazione(documento, blackFillBrush);
                                _table.Children.Add(intestazione);
                                Grid.SetColumn(intestazione, 0);
                                Grid.SetRow(intestazione, numero++);

                                _table.RowDefinitions.Add(new Windows.UI.Xaml.Controls.RowDefinition
                                {
                                    Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto)
                                });
                                var sottointestazione = PageToPrint.GetIntestazioneRicevutaFiscale(documento, blackFillBrush);
                                _table.Children.Add(sottointestazione);
                                Grid.SetColumn(sottointestazione, 0);
                                Grid.SetRow(sottointestazione, numero++);
                            }
                            else if (documento.Causale != CausaleDocumentoUscita.RicevutaFiscale)
                            {
                                _table.RowDefinitions.Add(new Windows.UI.Xaml.Controls.RowDefinition
                                    { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
                                var intestazione = PageToPrint.GetIntestazione(documento, blackFillBrush);
                                _table.Children.Add(intestazione);
                                Grid.SetColumn(intestazione, 0);
                                Grid.SetRow(intestazione, numero++);

                                _table.RowDefinitions.Add(new Windows.UI.Xaml.Controls.RowDefinition
                                    { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
                                var sottointestazione =
                                    PageToPrint.GetIntestazioneDocumentoUscita(documento, blackFillBrush);
                                _table.Children.Add(sottointestazione);
                                Grid.SetColumn(sottointestazione, 0);
                                Grid.SetRow(sottointestazione, numero++);

                                if (documento.Causale == CausaleDocumentoUscita.Fattura ||
                                    documento.Causale == CausaleDocumentoUscita.NotaCredito ||
                                    documento.Causale == CausaleDocumentoUscita.Proforma)
                                {
                                    _table.RowDefinitions.Add(new Windows.UI.Xaml.Controls.RowDefinition
                                        { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
                                    var sottosottointestazione1 = PageToPrint.GetSottointestazione(documento, blackFillBrush);
                                    _table.Children.Add(sottosottointestazione1);
                                    Grid.SetColumn(sottosottointestazione1, 0);
                                    Grid.SetRow(sottosottointestazione1, numero++);
                                }
                            }
                            // The budget is recomputed for the new page with the full reserve,
                            // since this page may turn out to be the last one.
                            _table.Measure(sizepage);
                            maxheight = sizepage.Height - _table.DesiredSize.Height;
                            totali = PageToPrint.GetTotali(documento, blackFillBrush, greyFillBrush);
                            totali.Measure(sizepage);
                            maxheight = maxheight - totali.DesiredSize.Height;
                            trasporto = new Grid();
                            if (documento.IsServizio == false && (documento.Causale == CausaleDocumentoUscita.DDT ||
                                                                  documento.Causale == CausaleDocumentoUscita.DDTReso))
                            {
                                trasporto = PageToPrint.GetTrasporto(documento, blackFillBrush, greyFillBrush);
                                trasporto.Measure(sizepage);
                                maxheight = maxheight - trasporto.DesiredSize.Height;
                            }

                            // The legal note is reserved under the same condition as on the first
                            // page.
                            if (documento.IsServizio == false &&
                                documento.Causale != CausaleDocumentoUscita.FatturaElettronica &&
                                documento.Causale != CausaleDocumentoUscita.RicevutaFiscale)
                            {
                                dicitura = PageToPrint.GetDicitura(blackFillBrush);
                                dicitura.Measure(sizepage);
                                maxheight = maxheight - dicitura.DesiredSize.Height;
                            }

                            maxheight = maxheight - 30;
                            // Fresh item table with its own header; the row colour restarts at
                            // white on each page.
                            _lotti = new Grid();
                            colore = false;
                            PageToPrint.AddHeaderLotti(documento, _lotti,
                                blackFillBrush, greyFillBrush,
                                false);
                            row = _lotti.RowDefinitions.Count;
                        }

                        // On the extra pass there is no item left, and continue lets the loop end
                        // after the final overflow test.
                        if (i >= lotti.Count)
                            continue;
                        // Normal case: item i goes onto the current page with the alternating
                        // background.
                        lotto = lotti[i];
                        if (colore)
                        {
                            PageToPrint.AddLotto(documento, lotto, _lotti, row++,
                                blackFillBrush, greyFillBrush,
                                flagLotti);
                        }
                        else
                        {
                            PageToPrint.AddLotto(documento, lotto, _lotti, row++,
                                blackFillBrush, whiteFillBrush,
                                flagLotti);
                        }
                        colore = !colore;

                    }

                    // Closes the last page: footer, item table, then totals, transport and legal
                    // note under the same conditions used when reserving space, and finally the
                    // page number.
                    PageToPrint.AddFooterLotti(_lotti, row,
                        blackFillBrush);
                    _table.RowDefinitions.Add(new Windows.UI.Xaml.Controls.RowDefinition
                                                  { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Star) });
                    _table.Children.Add(_lotti);
                    Grid.SetColumn(_lotti, 0);
                    Grid.SetRow(_lotti, numero++);

                    _table.RowDefinitions.Add(new Windows.UI.Xaml.Controls.RowDefinition
                                                  { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
                    // totali is the instance measured for the current page; on the last page it is
                    // placed rather than only reserved.
                    _table.Children.Add(totali);
                    Grid.SetColumn(totali, 0);
                    Grid.SetRow(totali, numero++);

                    if (documento.IsServizio == false &&
                        (documento.Causale == CausaleDocumentoUscita.DDT ||
                         documento.Causale == CausaleDocumentoUscita.DDTReso))
                    {
                        _table.RowDefinitions.Add(new Windows.UI.Xaml.Controls.RowDefinition
                                                      { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
                        _table.Children.Add(trasporto);
                        Grid.SetColumn(trasporto, 0);
                        Grid.SetRow(trasporto, numero++);
                    }

                    if (documento.IsServizio == false &&
                        documento.Causale != CausaleDocumentoUscita.FatturaElettronica &&
                        documento.Causale != CausaleDocumentoUscita.RicevutaFiscale)
                    {
                        _table.RowDefinitions.Add(new Windows.UI.Xaml.Controls.RowDefinition
                                                      { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
                        _table.Children.Add(dicitura);
                        Grid.SetColumn(dicitura, 0);
                        Grid.SetRow(dicitura, numero++);
                    }

                    _table.RowDefinitions.Add(new Windows.UI.Xaml.Controls.RowDefinition
                                                  { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });

                    _num = new Windows.UI.Xaml.Controls.TextBlock()
                               {
                                   Text = $"Pag. {(_elementsstoPrint.Count + 1)}",
                                   FontSize = 10,
                                   TextAlignment = Windows.UI.Xaml.TextAlignment.Right,
                                   VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Bottom
                               };
                    _table.Children.Add(_num);
                    Grid.SetColumn(_num, 0);
                    Grid.SetRow(_num, numero);

                    // Adds the last page, so the list now holds every page in order.
                    _elementsstoPrint.Add(_table);
                }
                
                AppManager.Logger.Log(
                    LogLevel.DEBUG,
                    "StampaPage",
                    "Pre navigate");
                // Pushes this page onto the caller's navigation stack. This also runs when no
                // pages were built, e.g. for an item that is not a DocumentoUscita.
                await (parent.Navigation).PushAsync(this);
            }
            catch (Exception e)
            {
                // Any exception during layout or navigation is posted on MessagingCenter's Error
                // topic rather than rethrown. Pages built before the failure stay in the static
                // list.
                MessagingCenter.Send<Exception>(e, "Error");
            }
            return true;
        }
    }
}
