/*
 * Builds a multi-page printout on the UWP side of a Xamarin.Forms app from a list whose first
 * element's exact runtime type selects one of four layouts: outgoing documents, VAT groups, price
 * lists grouped by category, or plain stock rows. Each page is a padded outer Grid with header
 * rows on top and a star-sized inner Grid that gets table rows one at a time. Before each data row
 * the inner grid is measured against a fixed page size. Once it is taller than the space left
 * under the headers, the page is closed with a continuation note and a page label, and a fresh
 * page is started. Finished pages go into the static _elementsstoPrint list, and only when all of
 * them are built is this page pushed onto the caller's navigation stack. Row and block builders
 * such as AddHeaderDocs, AddDocsUscitaItem, AddStock and GetDocsTotali come from PageToPrint.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using BrivoTia.Models;
using BrivoTia.Models.Documenti;
using BrivoTia.Models.Listino;
using BrivoTia.Services;
using BrivoTia.Util;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Xamarin.Forms.Xaml;

using BrivoTia.UWP;
using BrivoTia.UWP.Print;

namespace BrivoTia.UWP {
    public partial class PrintPage : Xamarin.Forms.ContentPage, IStampa
    {
        #region ISprint

        /// <summary>
        /// Returns true on every path, including after a caught exception, so the result does not
        /// report success; failures show up only through the MessagingCenter message in the catch
        /// block. An empty list, or a first element whose exact type matches none of the four
        /// branches, builds no pages but still navigates to this page. The type test compares
        /// GetType() for equality, so a subclass of a handled type falls through. The whole list is
        /// cast to the first element's type, so a mixed list throws InvalidCastException when the
        /// cast is enumerated and ends up in the catch.
        /// </summary>
        public async Task<bool> StampaMultiplaDocumenti(Xamarin.Forms.Page parent, IList list, string titolo = "", string sottotitolo = "", string destinatario = "")
        {
            // Reset on each call so values left by an earlier print through this page do not carry
            // over.
            landscape = false;
            primavolta = false;
            // borderColor draws cell borders. back1 (light grey, 240/240/240) and back2 (white)
            // are the two backgrounds that alternate across data rows in the document, price-list
            // and stock layouts to stripe the tables.
            Brush borderColor = new SolidColorBrush(Colors.DarkGray);
            Brush back1 = new SolidColorBrush( Color.FromArgb( 255, 240, 240, 240 ) );
            Brush back2 = new SolidColorBrush( Colors.White );
            // _elementsstoPrint, _destinatario and _nomedoc are reached through the type name, so
            // they are static and shared by every PrintPage instance. The list is emptied first so
            // pages from a previous call are not printed again.
            PrintPage._elementsstoPrint.Clear();
            PrintPage._destinatario = destinatario;
            PrintPage._nomedoc = null;
            try
            {
                // Logged before any layout work, so the entry appears even if building the pages
                // later throws.
                AppManager.Logger.Log(LogLevel.INFO, "StampaPage", "Enter Strampa");
                PrintPage._elementsstoPrint.Clear();

                TextBlock textTitolo, textSottotitolo, tbContinue, textPage, tbCategoria;
                Border borCategoria;

                // A blank document used only as a carrier: its Fornitore is set to the company
                // record stored under the AZIENDA setting so GetIntestazione can draw the company
                // heading on pages that show it.
                DocumentoUscita documentoIntestato = new DocumentoUscita();
                documentoIntestato.Fornitore = AppManager.Impostazioni.GetImpostazione<Fornitore>("AZIENDA");
                // Outer page grid with a single star column. Rows are added as content arrives,
                // and rr always holds the index of the next free row, bumped after each SetRow.
                Grid Container = new Grid
                {
                    Padding = new Thickness(30, 30, 30, 40),
                    RowSpacing = 8
                };
                Container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                var rr = 0;
                Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                // The company heading always takes row 0 of the first page.
                var intestazioneDitta = PageToPrint.GetIntestazione(documentoIntestato, borderColor);
                Container.Children.Add(intestazioneDitta);
                Grid.SetColumn(intestazioneDitta, 0);
                Grid.SetRow(intestazioneDitta, rr++);

                // Title and subtitle rows are added only when non-empty, so the header height, and
                // therefore maxHeight, depends on whether they were passed.
                if (!string.IsNullOrEmpty(titolo))
                {
                    Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    textTitolo = new TextBlock() { Text = titolo, FontSize = 16, FontWeight = FontWeights.Bold };
                    Container.Children.Add(textTitolo);
                    Grid.SetColumn(textTitolo, 0);
                    Grid.SetRow(textTitolo, rr++);
                    textTitolo = null;
                }
                if (!string.IsNullOrEmpty(sottotitolo))
                {
                    Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    textSottotitolo = new TextBlock() { Text = sottotitolo, FontSize = 12 };
                    Container.Children.Add(textSottotitolo);
                    Grid.SetColumn(textSottotitolo, 0);
                    Grid.SetRow(textSottotitolo, rr++);
                    textSottotitolo = null;
                }

                // Every layout decision below measures against this single page size.
                Size size = new Size(760, 1056);
                Container.Measure(size); // <= Call Measure on the container first to calc a height it desires. 
                // Height left for the table is the page height minus the measured headers minus a
                // 30-pixel margin. For example, headers measuring 250 give maxHeight = 1056 - 250
                // - 30 = 776. It is recomputed after every page break because continuation pages
                // can carry different headers.
                double maxHeight = size.Height - Container.DesiredSize.Height - 30d;

                // Inner table grid for the current page. It is replaced at every page break and is
                // attached to the outer grid only when its page is closed.
                var container = new Grid();
                container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                // Stripe toggle that flips after every data row so consecutive rows alternate
                // backgrounds; it is cleared on each new page so every page starts with the same
                // colour.
                var new_container = false;
                // Outgoing-documents branch: rows are grouped by calendar day with a subtotal
                // after each day, a footer closes each table, and one extra page with overall
                // totals follows the last numbered page.
                if (list.Count > 0 && typeof(DocumentoUscita) == list[0].GetType())
                {
                    PageToPrint.AddHeaderDocs(container, borderColor, back1, true);
                    // Next free row of the inner grid; data rows start at 1, after the header that
                    // AddHeaderDocs has just added.
                    int ir = 1;
                    DateTime ladata;

                    // Sorted by date, ignoring time of day, then by Numero, so documents of the
                    // same day are contiguous; the day-change test below relies on this. items[0]
                    // is safe here because the branch requires a non-empty list.
                    var items = list.Cast<DocumentoUscita>().OrderBy(o => o.Data.Date).ThenBy(o => o.Numero).ToList();
                    ladata = items[0].Data.Date;
                    foreach (DocumentoUscita doc in items)
                    {
                        // A day boundary: before the first document of a new day is placed, the
                        // previous day's subtotal is written. For documents dated 3, 3 and 4
                        // March, the 3 March subtotal goes just before the 4 March row, and the 4
                        // March subtotal is added after the loop.
                        if (doc.Data.Date != ladata)
                        {
                            // Sums are taken over the whole sorted list for that date rather than
                            // accumulated row by row, so they cover every document of the day even
                            // when the day spans a page break.
                            var giorno = items.Where(o => o.Data.Date == ladata);
                            var imponibileGiorno = giorno.Sum(o => o.ImponibileContabile);
                            var ivaGiorno = giorno.Sum(o => o.IVAContabile);
                            var totaleGiorno = giorno.Sum(o => o.TotaleContabile);
                            // The second slot of the amounts array is passed as 0. ir then
                            // advances by 2, so the subtotal takes two row indices.
                            PageToPrint.InserisciTotale(container, ir, ladata, new decimal[] { imponibileGiorno, 0, ivaGiorno, totaleGiorno }, borderColor, back2);
                            ir += 2;

                            ladata = doc.Data.Date;
                        }
                        // The height check runs before the row is added and measures everything
                        // placed so far, including a subtotal just inserted. A page is therefore
                        // closed only once its table already exceeds maxHeight, and the row that
                        // crossed the limit stays on that page.
                        container.Measure(size);
                        if (container.DesiredSize.Height > maxHeight)
                        {
                            // Closing the full page: the footer goes at the next free row, the
                            // table sits in a star row that takes the remaining height, and then
                            // come the red continuation note and the page label.
                            PageToPrint.AddFooterDocs(container, ir, borderColor);
                            Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                            Container.Children.Add(container);
                            Grid.SetColumn(container, 0);
                            Grid.SetRow(container, rr++);

                            Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                            tbContinue = new TextBlock { Text = "continua nella pagina successiva ...", FontSize = 9, TextAlignment = TextAlignment.Right, Foreground = new SolidColorBrush(Colors.Red) };
                            Container.Children.Add(tbContinue);
                            Grid.SetColumn(tbContinue, 0);
                            Grid.SetRow(tbContinue, rr++);

                            Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                            // The page number is the count of finished pages plus one, so the
                            // first page reads Pag. 1. It goes into row rr without an increment
                            // because it is the page's last row.
                            textPage = new TextBlock { Text = $"Pag. {_elementsstoPrint.Count + 1}", FontSize = 10, TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Bottom };
                            Container.Children.Add(textPage);
                            Grid.SetColumn(textPage, 0);
                            Grid.SetRow(textPage, rr);

                            // Each page is appended before the next is built, which keeps
                            // _elementsstoPrint in print order.
                            PrintPage._elementsstoPrint.Add(Container);

                            // In this branch continuation pages get only the title and subtitle,
                            // without the company heading, so they measure shorter and the
                            // recomputed maxHeight is larger.
                            Container = new Grid
                            {
                                Padding = new Thickness(30, 30, 30, 40),
                                RowSpacing = 8
                            };
                            Container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                            rr = 0;

                            if (!string.IsNullOrEmpty(titolo))
                            {
                                Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                textTitolo = new TextBlock() { Text = titolo, FontSize = 16, FontWeight = FontWeights.Bold };
                                Container.Children.Add(textTitolo);
                                Grid.SetColumn(textTitolo, 0);
                                Grid.SetRow(textTitolo, rr++);
                                textTitolo = null;
                            }
                            if (!string.IsNullOrEmpty(sottotitolo))
                            {
                                Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                textSottotitolo = new TextBlock() { Text = sottotitolo, FontSize = 12 };
                                Container.Children.Add(textSottotitolo);
                                Grid.SetColumn(textSottotitolo, 0);
                                Grid.SetRow(textSottotitolo, rr++);
                                textSottotitolo = null;
                            }

                            // The new page's headers are measured on their own, before any table
                            // is attached, to get that page's limit.
                            Container.Measure(size);
                            maxHeight = size.Height - Container.DesiredSize.Height - 30d;

                            new_container = false;
                            
                            // A fresh table with its own header: ir restarts at 1, and striping
                            // restarts because new_container was cleared.
                            container = new Grid();
                            PageToPrint.AddHeaderDocs(container, borderColor, back1, true);
                            ir = 1;
                            // Clearing these locals only drops the references; the controls stay
                            // as children of the finished page.
                            tbContinue = null;
                            textPage = null;
                        }
                        // The first row on each page gets back2 (white), the second back1 (grey),
                        // and so on.
                        if (new_container){
                            PageToPrint.AddDocsUscitaItem(doc, container, ir++, borderColor, back1);
                        }
                        else {
                            PageToPrint.AddDocsUscitaItem(doc, container, ir++, borderColor, back2);
                        }
                        new_container = !new_container;
                    }

                    // After the loop, ladata holds the last day, whose subtotal has not been
                    // written yet.
                    var ultimoGiorno = items.Where(o => o.Data.Date == ladata);
                    var imponibileUltimoGiorno = ultimoGiorno.Sum(o => o.ImponibileContabile);
                    var ivaUltimoGiorno = ultimoGiorno.Sum(o => o.IVAContabile);
                    var totaleUltimoGiorno = ultimoGiorno.Sum(o => o.TotaleContabile);
                    PageToPrint.InserisciTotale(container, ir, ladata, new decimal[] { imponibileUltimoGiorno, 0, ivaUltimoGiorno, totaleUltimoGiorno }, borderColor, back2);
                    ir += 2;

                    // The last table gets its footer after the final subtotal, as tables closed at
                    // a page break do.
                    PageToPrint.AddFooterDocs(container, ir, borderColor);

                    // The last numbered page gets the table and page label but no continuation
                    // note.
                    Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    Container.Children.Add(container);
                    Grid.SetColumn(container, 0);
                    Grid.SetRow(container, rr++);

                    Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    textPage = new TextBlock { Text = $"Pag. {_elementsstoPrint.Count + 1}", FontSize = 10, TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Bottom };
                    Container.Children.Add(textPage);
                    Grid.SetColumn(textPage, 0);
                    Grid.SetRow(textPage, rr);

                    PrintPage._elementsstoPrint.Add(Container);

                    // An extra page follows with the company heading, title, subtitle and the
                    // totals block built from the whole sorted list. It gets no Pag. label.
                    Container = new Grid
                    {
                        Padding = new Thickness(30, 30, 30, 40),
                        RowSpacing = 8
                    };
                    Container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    rr = 0;
                    Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    intestazioneDitta = PageToPrint.GetIntestazione(documentoIntestato, borderColor);
                    Container.Children.Add(intestazioneDitta);
                    Grid.SetColumn(intestazioneDitta, 0);
                    Grid.SetRow(intestazioneDitta, rr++);

                    if (!string.IsNullOrEmpty(titolo))
                    {
                        Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                        textTitolo = new TextBlock() { Text = titolo, FontSize = 16, FontWeight = FontWeights.Bold };
                        Container.Children.Add(textTitolo);
                        Grid.SetColumn(textTitolo, 0);
                        Grid.SetRow(textTitolo, rr++);
                        textTitolo = null;
                    }
                    if (!string.IsNullOrEmpty(sottotitolo))
                    {
                        Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                        textSottotitolo = new TextBlock() { Text = sottotitolo, FontSize = 12 };
                        Container.Children.Add(textSottotitolo);
                        Grid.SetColumn(textSottotitolo, 0);
                        Grid.SetRow(textSottotitolo, rr++);
                        textSottotitolo = null;
                    }

                    Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    // ToList hands GetDocsTotali a new list built from the sorted items.
                    var totali = PageToPrint.GetDocsTotali(items.ToList(), borderColor, back1);
                    Container.Children.Add(totali);
                    Grid.SetColumn(totali, 0);
                    Grid.SetRow(totali, rr++);

                    PrintPage._elementsstoPrint.Add(Container);
                }
                else if (list.Count > 0 && typeof(ItemGruppo) == list[0].GetType())
                {
                    // The same header builder as the document branch, called with false instead of
                    // true.
                    PageToPrint.AddHeaderDocs(container, borderColor, back1, false);
                    int ir = 1;

                    // Ordered by the group's date, ignoring time of day, then by the group's
                    // number.
                    var items = list.Cast<ItemGruppo>().OrderBy(o => o.GruppoIVA.Data.Date).ThenBy(o => o.GruppoIVA.Numero).ToList();
                    DateTime ladata;
                    ladata = items[0].GruppoIVA.Data.Date;
                    foreach (ItemGruppo item in items)
                    {
                        container.Measure(size);
                        // The same pre-row height check as the other branches: the page closes
                        // only once the table already exceeds maxHeight.
                        if (container.DesiredSize.Height > maxHeight)
                        {
                            Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                            Container.Children.Add(container);
                            Grid.SetColumn(container, 0);
                            Grid.SetRow(container, rr++);

                            Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                            tbContinue = new TextBlock { Text = "continua nella pagina successiva ...", FontSize = 9, TextAlignment = TextAlignment.Right, Foreground = new SolidColorBrush(Colors.Red) };
                            Container.Children.Add(tbContinue);
                            Grid.SetColumn(tbContinue, 0);
                            Grid.SetRow(tbContinue, rr++);

                            Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                            textPage = new TextBlock { Text = $"Pag. {_elementsstoPrint.Count + 1}", FontSize = 10, TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Bottom };

                            Container.Children.Add(textPage);
                            Grid.SetColumn(textPage, 0);
                            Grid.SetRow(textPage, rr);
                            PrintPage._elementsstoPrint.Add(Container);
                            Container = new Grid
                            {
                                Padding = new Thickness(30, 30, 30, 40),
                                RowSpacing = 8
                            };
                            Container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                            rr = 0;
                            // Unlike the other branches, continuation pages here start with the
                            // company heading again, so with the same title and subtitle the
                            // recomputed maxHeight matches the first page's.
                            Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                            intestazioneDitta = PageToPrint.GetIntestazione(documentoIntestato, borderColor);
                            Container.Children.Add(intestazioneDitta);
                            Grid.SetColumn(intestazioneDitta, 0);
                            Grid.SetRow(intestazioneDitta, rr++);

                            if (!string.IsNullOrEmpty(titolo))
                            {
                                Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                textTitolo = new TextBlock() { Text = titolo, FontSize = 16, FontWeight = FontWeights.Bold };
                                Container.Children.Add(textTitolo);
                                Grid.SetColumn(textTitolo, 0);
                                Grid.SetRow(textTitolo, rr++);
                                textTitolo = null;
                            }
                            if (!string.IsNullOrEmpty(sottotitolo))
                            {
                                Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                textSottotitolo = new TextBlock() { Text = sottotitolo, FontSize = 12 };
                                Container.Children.Add(textSottotitolo);
                                Grid.SetColumn(textSottotitolo, 0);
                                Grid.SetRow(textSottotitolo, rr++);
                                textSottotitolo = null;
                            }

                            Container.Measure(size);
                            maxHeight = size.Height - Container.DesiredSize.Height - 30d;

                            new_container = false;
                            
                            container = new Grid();
                            // The new page's table gets the same header variant (false) as the
                            // first one.
                            PageToPrint.AddHeaderDocs(container, borderColor, back1, false);
                            ir = 1;
                            tbContinue = null;
                            textPage = null;
                        }
                        if (new_container){
                            PageToPrint.AddRiepilogoIVA(item.GruppoIVA, container, ir++, borderColor, back2);
                        }
                        else {
                            PageToPrint.AddRiepilogoIVA(item.GruppoIVA, container, ir++, borderColor, back2);
                        }
                        // A second increment, so each group takes two row indices: with ir
                        // starting at 1, groups land on rows 1, 3, 5 and so on.
                        ir++;
                        new_container = !new_container;
                    }

                    // The last numbered page of the table, closed without a continuation note.
                    Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    Container.Children.Add(container);
                    Grid.SetColumn(container, 0);
                    Grid.SetRow(container, rr++);

                    Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    textPage = new TextBlock { Text = $"Pag. {_elementsstoPrint.Count + 1}", FontSize = 10, TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Bottom };
                    Container.Children.Add(textPage);
                    Grid.SetColumn(textPage, 0);
                    Grid.SetRow(textPage, rr);
                        
                    PrintPage._elementsstoPrint.Add(Container);

                    // An extra unnumbered page follows with the heading, title, subtitle and
                    // totals computed over every group in the sorted list.
                    Container = new Grid
                    {
                        Padding = new Thickness(30, 30, 30, 40),
                        RowSpacing = 8
                    };
                    Container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    rr = 0;
                    Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    intestazioneDitta = PageToPrint.GetIntestazione(documentoIntestato, borderColor);
                    Container.Children.Add(intestazioneDitta);
                    Grid.SetColumn(intestazioneDitta, 0);
                    Grid.SetRow(intestazioneDitta, rr++);

                    if (!string.IsNullOrEmpty(titolo))
                    {
                        Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                        textTitolo = new TextBlock() { Text = titolo, FontSize = 16, FontWeight = FontWeights.Bold };
                        Container.Children.Add(textTitolo);
                        Grid.SetColumn(textTitolo, 0);
                        Grid.SetRow(textTitolo, rr++);
                        textTitolo = null;
                    }
                    if (!string.IsNullOrEmpty(sottotitolo))
                    {
                        Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                        textSottotitolo = new TextBlock() { Text = sottotitolo, FontSize = 12 };
                        Container.Children.Add(textSottotitolo);
                        Grid.SetColumn(textSottotitolo, 0);
                        Grid.SetRow(textSottotitolo, rr++);
                        textSottotitolo = null;
                    }

                    Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    var totali = PageToPrint.GetDocsTotali(items, borderColor, back1);
                    Container.Children.Add(totali);
                    Grid.SetColumn(totali, 0);
                    Grid.SetRow(totali, rr++);

                    PrintPage._elementsstoPrint.Add(Container);
                }
                else if (list.Count > 0 && typeof(Listone) == list[0].GetType())
                {
                    
                    // Six columns, the first four times as wide as each of the other five. On a
                    // 720-pixel table one unit is 720 / 9 = 80, giving 320 for the first column
                    // and 80 for each of the others.
                    container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
                    container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    
                    var items = list.Cast<Models.Listino.Listone>();
                    // nr is the next free row of the inner grid. It keeps counting across
                    // categories on the same page and resets only when a new page starts.
                    int nr = 0;
                    foreach (Models.Listino.Listone l in items)
                    {
                        // Category colours are stored as fractions and scaled to bytes; the cast
                        // truncates, so 0.5 becomes (byte)127.5 = 127 and 1.0 becomes 255.
                        var foreColorStock = Color.FromArgb(255, (byte)( l.Categoria.ForeR * 255 ) , (byte)( l.Categoria.ForeG * 255 ), (byte)( l.Categoria.ForeB * 255 ));
                        var backColorStock = Color.FromArgb(255, (byte)( l.Categoria.R * 255 ), (byte)( l.Categoria.G * 255 ), (byte)( l.Categoria.B * 255 ));
                        var cf = new SolidColorBrush( foreColorStock );
                        var cb = new SolidColorBrush( backColorStock );
                        container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                        // The category name is upper-cased with the current culture's rules.
                        tbCategoria = new TextBlock { Text = l.Categoria.Name.ToUpper(), FontSize = 12, Foreground = cf, FontWeight = FontWeights.Bold };
                        borCategoria =  new Border { Background = cb, Child = tbCategoria, MinHeight = 30, Padding = new Thickness(5) };
                        container.Children.Add(borCategoria);
                        Grid.SetColumn(borCategoria, 0);
                        // The banner and the stock header share the row index nr, which advances
                        // once for both.
                        Grid.SetRow(borCategoria, nr);
                        PageToPrint.AddHeaderStock(container, nr++, cf, cb);
                        // Striping restarts at white for every category.
                        new_container = false;
                        foreach (Models.Stock st in l.Stocks)
                        {
                            // Only stock rows are preceded by the height check; banner and header
                            // rows are added without one.
                            container.Measure(size);
                            if (container.DesiredSize.Height > maxHeight)
                            {
                                Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                                Container.Children.Add(container);
                                Grid.SetColumn(container, 0);
                                Grid.SetRow(container, rr++);

                                Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                tbContinue = new TextBlock { Text = "continua nella pagina successiva ...", FontSize = 9, TextAlignment = TextAlignment.Right, Foreground = new SolidColorBrush(Colors.Red) };
                                Container.Children.Add(tbContinue);
                                Grid.SetColumn(tbContinue, 0);
                                Grid.SetRow(tbContinue, rr++);

                                Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                textPage = new TextBlock { Text = $"Pag. {_elementsstoPrint.Count + 1}", FontSize = 10, TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Bottom };

                                Container.Children.Add(textPage);
                                Grid.SetColumn(textPage, 0);
                                Grid.SetRow(textPage, rr);
                                PrintPage._elementsstoPrint.Add(Container);
                                Container = new Grid
                                {
                                    Padding = new Thickness(30, 30, 30, 40),
                                    RowSpacing = 8
                                };
                                // In this branch continuation pages carry the title and subtitle
                                // but not the company heading.
                                Container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                                rr = 0;

                                if (!string.IsNullOrEmpty(titolo))
                                {
                                    Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    textTitolo = new TextBlock() { Text = titolo, FontSize = 16, FontWeight = FontWeights.Bold };
                                    Container.Children.Add(textTitolo);
                                    Grid.SetColumn(textTitolo, 0);
                                    Grid.SetRow(textTitolo, rr++);
                                    textTitolo = null;
                                }
                                if (!string.IsNullOrEmpty(sottotitolo))
                                {
                                    Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    textSottotitolo = new TextBlock() { Text = sottotitolo, FontSize = 12 };
                                    Container.Children.Add(textSottotitolo);
                                    Grid.SetColumn(textSottotitolo, 0);
                                    Grid.SetRow(textSottotitolo, rr++);
                                    textSottotitolo = null;
                                }

                                Container.Measure(size);
                                maxHeight = size.Height - Container.DesiredSize.Height - 30d;

                                new_container = false;
                                // nr restarts at 0 so the repeated banner takes the first row of
                                // the new table.
                                nr = 0;

                                container = new Grid();
                                container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
                                container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                                container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                                container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                                container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                                container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                                container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                // The current category's banner and header are repeated in the
                                // same colours so the continued stocks stay labelled.
                                tbCategoria = new TextBlock { Text = l.Categoria.Name.ToUpper(), FontSize = 12, Foreground = cf, FontWeight = FontWeights.Bold };
                                borCategoria = new Border { Background = cb, Child = tbCategoria, MinHeight = 30, Padding = new Thickness(5) };
                                container.Children.Add(borCategoria);
                                Grid.SetColumn(borCategoria, 0);
                                Grid.SetRow(borCategoria, nr);
                                PageToPrint.AddHeaderStock(container, nr++, cf, cb);

                                tbContinue = null;
                                textPage = null;
                            }
                            if (new_container){
                                // Each stock row is passed its category's CategoriaCliente.
                                PageToPrint.AddStock(st, l.CategoriaCliente, container, nr++, borderColor, back1);
                            }
                            else {
                                PageToPrint.AddStock(st, l.CategoriaCliente, container, nr++, borderColor, back2);
                            }
                            new_container = !new_container;
                        }
                    }
                    // The final page of the price list gets its table and page label; there is no
                    // closing totals block.
                    Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    Container.Children.Add(container);
                    Grid.SetColumn(container, 0);
                    Grid.SetRow(container, rr++);

                    Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    textPage = new TextBlock { Text = $"Pag. {_elementsstoPrint.Count + 1}", FontSize = 10, TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Bottom };
                    Container.Children.Add(textPage);
                    Grid.SetColumn(textPage, 0);
                    Grid.SetRow(textPage, rr);
                        
                    PrintPage._elementsstoPrint.Add(Container);
                }
                else if (list.Count > 0 && typeof(Stock) == list[0].GetType())
                {
                    var items = list.Cast<Models.Stock>();
                    
                    // Four columns at 4:1:1:0.5. A 650-pixel table gives 650 / 6.5 = 100 per unit,
                    // so the columns are 400, 100, 100 and 50.
                    container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
                    container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
                    int nr = 0;
                    // Near-black text on white for the header, since these rows have no category
                    // colours.
                    var foreColorStock = new SolidColorBrush( Color.FromArgb( 255, 3, 3, 3 ) );
                    var backColorStock = new SolidColorBrush( Colors.White );
                    PageToPrint.AddHeaderStock(container, nr++, foreColorStock, backColorStock);
                    new_container = false;
                    foreach (Models.Stock st in items)
                    {
                        container.Measure(size);
                        if (container.DesiredSize.Height > maxHeight)
                        {
                            Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                            Container.Children.Add(container);
                            Grid.SetColumn(container, 0);
                            Grid.SetRow(container, rr++);

                            Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                            tbContinue = new TextBlock { Text = "continua nella pagina successiva ...", FontSize = 9, TextAlignment = TextAlignment.Right, Foreground = new SolidColorBrush(Colors.Red) };
                            Container.Children.Add(tbContinue);
                            Grid.SetColumn(tbContinue, 0);
                            Grid.SetRow(tbContinue, rr++);

                            Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                            textPage = new TextBlock { Text = $"Pag. {_elementsstoPrint.Count + 1}", FontSize = 10, TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Bottom };
                            
                            Container.Children.Add(textPage);
                            Grid.SetColumn(textPage, 0);
                            Grid.SetRow(textPage, rr);
                            PrintPage._elementsstoPrint.Add(Container);
                            Container = new Grid
                            {
                                Padding = new Thickness(30, 30, 30, 40),
                                RowSpacing = 8
                            };
                            // Continuation pages carry only the title and subtitle, so the
                            // maxHeight computed below covers just those.
                            Container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                            rr = 0;

                            if (!string.IsNullOrEmpty(titolo))
                            {
                                Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                textTitolo = new TextBlock() { Text = titolo, FontSize = 16, FontWeight = FontWeights.Bold };
                                Container.Children.Add(textTitolo);
                                Grid.SetColumn(textTitolo, 0);
                                Grid.SetRow(textTitolo, rr++);
                                textTitolo = null;
                            }
                            if (!string.IsNullOrEmpty(sottotitolo))
                            {
                                Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                textSottotitolo = new TextBlock() { Text = sottotitolo, FontSize = 12 };
                                Container.Children.Add(textSottotitolo);
                                Grid.SetColumn(textSottotitolo, 0);
                                Grid.SetRow(textSottotitolo, rr++);
                                textSottotitolo = null;
                            }

                            Container.Measure(size);
                            maxHeight = size.Height - Container.DesiredSize.Height - 30d;

                            new_container = false;
                            nr = 0;

                            container = new Grid();
                            container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
                            container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                            container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                            container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
                            // The repeated header takes row 0 of the new table, and stock rows
                            // continue from 1.
                            PageToPrint.AddHeaderStock(container, nr++, foreColorStock, backColorStock);

                            tbContinue = null;
                            textPage = null;
                        }
                        if (new_container){
                            // An empty string is passed where the price-list branch passes the
                            // category's CategoriaCliente.
                            PageToPrint.AddStock(st, "", container, nr++, borderColor, back1);
                        }
                        else {
                            PageToPrint.AddStock(st, "", container, nr++, borderColor, back2);
                        }
                        new_container = !new_container;
                    }
                    // Here the table row is auto-sized and the total row below is star-sized, so
                    // the total takes the leftover page height.
                    Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    Container.Children.Add(container);
                    Grid.SetColumn(container, 0);
                    Grid.SetRow(container, rr++);
                    
                    // The grand total covers every stock in the list, not just the last page:
                    // Prezzo times Quanto for each Lotto. For 3 at 10.00 and 4 at 2.50 it is 30.00
                    // + 10.00 = 40.00, shown in the current culture's currency format.
                    var decDocTotale = items.Sum(o => o.Lotto.Prezzo * o.Lotto.Quanto);
                    Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    TextBlock totale = new TextBlock { Text = $"Totale: {decDocTotale:c}", FontSize = 16, TextAlignment = TextAlignment.Right, FontWeight = FontWeights.Bold };
                    Container.Children.Add(totale);
                    Grid.SetColumn(totale, 0);
                    Grid.SetRow(totale, rr++);
                    Container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                    // The page number counts every page already finished, so the total line always
                    // appears on the last numbered page.
                    textPage = new TextBlock { Text = $"Pag. {_elementsstoPrint.Count + 1}", FontSize = 10, TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Bottom };

                    Container.Children.Add(textPage);
                    Grid.SetColumn(textPage, 0);
                    Grid.SetRow(textPage, rr);
                        
                    PrintPage._elementsstoPrint.Add(Container);
                }

                // Navigation happens only after all pages are in _elementsstoPrint; the page
                // pushes itself onto the caller's navigation stack.
                await parent.Navigation.PushAsync(this);

            }
            catch (Exception e1)
            {
                // Any exception from casting, layout or navigation is posted with the exception as
                // sender and Error as the message name. Pages built before the failure remain in
                // _elementsstoPrint.
                Xamarin.Forms.MessagingCenter.Send(e1, "Error");
            }
            return true;
        }
        #endregion
    }
}
