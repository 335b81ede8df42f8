/*
 * Builds one printed table row for a single ordered lot of an outgoing document and appends it to
 * a caller-supplied Grid. There are three row shapes. A lot whose Id is "ddt" becomes a single
 * bold cell across all columns. Service documents fill columns 0 to 6. All other documents fill
 * columns 0 to 7 from the nested Lotto data. Each cell is a TextBlock wrapped in a Border with
 * only a left rule, and the last cell also gets a right rule, so neighbouring cells share one
 * vertical line and the row's outer edges stay closed.
 */
using BrivoTia.Models;
using BrivoTia.Models.Documenti;
using System;
using System.Linq;
using Windows.UI;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace BrivoTia.UWP.Print
{
    public sealed partial class PageToPrint : Page
    {


        /// <summary>
        /// Appends a row definition and places this lot's cells at row index riga, so riga must
        /// equal the index of the row just added or the cells land in another row; colorebold draws
        /// the cell rules, sfondo fills every cell, and piccolo selects the compact font size.
        /// </summary>
        internal static void AddLotto(DocumentoUscita doc, LottoOrdinato lotto, Grid gridlotti, int riga, SolidColorBrush colorebold, SolidColorBrush sfondo, bool piccolo = false)
        {
            // Auto height lets the row grow to its tallest cell, which matters when a wrapped
            // description takes several lines.
            gridlotti.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

            // Cell text is 10 points, or 8 when piccolo is true.
            double fonttable = 10;
            if (piccolo)
                fonttable = 8;

            // The same padding of 3 goes on every side of every cell in all three branches.
            var margintable = 3;

            // A lot with Id exactly "ddt" prints only its Description and returns early, so
            // neither the font choice below nor any other lot field is used for it.
            if (lotto.Id == "ddt")
            {
                TextBlock txlottonumero = new TextBlock() { FontSize = fonttable, Text = lotto.Description, HorizontalTextAlignment = TextAlignment.Left, FontWeight = FontWeights.Bold, };
                // Left and right borders only, because this single cell is both the first and the
                // last cell of the row.
                Border bdlottonumero = new Border() { Child = txlottonumero, BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 1, 0), Padding = new Thickness(margintable), Background = sfondo };
                gridlotti.Children.Add(bdlottonumero);
                Grid.SetColumn(bdlottonumero, 0);
                Grid.SetRow(bdlottonumero, riga);
                // The span is read from the grid's current column count, so the columns must
                // already be defined when this is called.
                Grid.SetColumnSpan(bdlottonumero, gridlotti.ColumnDefinitions.Count);
                return;
            }
            // Every cell in the two branches below uses this font, so the font choice applies to
            // the whole row.
            FontFamily normalfont = FontFamily.XamlAutoFontFamily;

            // Documents with the Accompagnatoria causale print their lot rows in Arial instead of
            // the automatic XAML font.
            if (doc.Causale == CausaleDocumentoUscita.Accompagnatoria)
            {
                normalfont = new FontFamily("Arial");
            }

            // Service rows read their values from the lot itself and never touch lotto.Lotto, and
            // they use seven columns, numbered 0 to 6.
            if (doc.IsServizio)
            {
                TextBlock txlottoserv = new TextBlock() { FontFamily = normalfont, FontSize = fonttable, Text = lotto.Text, HorizontalTextAlignment = TextAlignment.Left };
                Border bdlottoserv = new Border() { Child = txlottoserv, BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 0), Padding = new Thickness(margintable), Background = sfondo };
                gridlotti.Children.Add(bdlottoserv);
                Grid.SetColumn(bdlottoserv, 0);
                Grid.SetRow(bdlottoserv, riga);

                // Whole-word wrapping lets long descriptions break across lines inside column 1
                // instead of being cut off, and the Auto row height above grows to fit.
                TextBlock textblockserv2 = new TextBlock() { FontFamily = normalfont, FontSize = fonttable, Text = lotto.Description, HorizontalTextAlignment = TextAlignment.Left, TextWrapping = TextWrapping.WrapWholeWords };
                // Reassigning the earlier variables only reuses their names; the first TextBlock
                // and Border stay in the grid at column 0.
                txlottoserv = textblockserv2;
                Border bdlotto3 = new Border() { Child = txlottoserv, BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 0), Padding = new Thickness(margintable), Background = sfondo };
                bdlottoserv = bdlotto3;
                gridlotti.Children.Add(bdlottoserv);
                Grid.SetColumn(bdlottoserv, 1);
                Grid.SetRow(bdlottoserv, riga);

                // A null Id prints as an empty cell instead of passing null to Text.
                var txlottonumero = new TextBlock() { FontFamily = normalfont, FontSize = fonttable, Text = lotto.Id ?? "", HorizontalTextAlignment = TextAlignment.Center };
                bdlottoserv = new Border() { Child = txlottonumero, BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 0), Padding = new Thickness(margintable), Background = sfondo };
                gridlotti.Children.Add(bdlottoserv);
                Grid.SetColumn(bdlottoserv, 2);
                Grid.SetRow(bdlottoserv, riga);

                TextBlock txlottocolli = new TextBlock() { FontFamily = normalfont, FontSize = fonttable, Text = lotto.NumeroColli.ToString(), HorizontalTextAlignment = TextAlignment.Center };
                bdlottoserv = new Border() { Child = txlottocolli, BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 0), Padding = new Thickness(margintable), Background = sfondo };
                gridlotti.Children.Add(bdlottoserv);
                Grid.SetColumn(bdlottoserv, 3);
                Grid.SetRow(bdlottoserv, riga);

                // The "c" format renders the price as currency in the current culture, for example
                // 12.5 printed with the culture's currency symbol and decimals.
                TextBlock txlottoprezzo = new TextBlock() { FontFamily = normalfont, FontSize = fonttable, Text = lotto.Prezzo.ToString("c"), HorizontalTextAlignment = TextAlignment.Center };
                bdlottoserv = new Border() { Child = txlottoprezzo, BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 0), Padding = new Thickness(margintable), Background = sfondo };
                gridlotti.Children.Add(bdlottoserv);
                Grid.SetColumn(bdlottoserv, 4);
                Grid.SetRow(bdlottoserv, riga);

                TextBlock txlottonetto = new TextBlock() { FontFamily = normalfont, FontSize = fonttable, Text = lotto.Netto.ToString("c"), HorizontalTextAlignment = TextAlignment.Center };
                bdlottoserv = new Border() { Child = txlottonetto, BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 0), Padding = new Thickness(margintable), Background = sfondo };
                gridlotti.Children.Add(bdlottoserv);
                Grid.SetColumn(bdlottoserv, 5);
                Grid.SetRow(bdlottoserv, riga);

                TextBlock txlottoiva = new TextBlock() { FontFamily = normalfont, FontSize = fonttable, Text = lotto.IdOperazione, HorizontalTextAlignment = TextAlignment.Center };
                // The closing right border on column 6 marks the right edge of the seven-column
                // service table.
                bdlottoserv = new Border() { Child = txlottoiva, BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 1, 0), Padding = new Thickness(margintable), Background = sfondo };
                gridlotti.Children.Add(bdlottoserv);
                Grid.SetColumn(bdlottoserv, 6);
                Grid.SetRow(bdlottoserv, riga);
            }
            else
            {
                var prod = AppManager.Prodotti.Items.FirstOrDefault(o => o.Codice == lotto.Lotto.CodiceArticolo);
                // The non-service branch reads lotto.Lotto and lotto.Lotto.CodiceIVA directly, so
                // both must be non-null here.
                var txcodice = new TextBlock() { FontFamily = normalfont, FontSize = fonttable, Text = lotto.Lotto.CodiceArticolo, HorizontalTextAlignment = TextAlignment.Left };
                var bdcodice = new Border() { Child = txcodice, BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 0), Padding = new Thickness(margintable), Background = sfondo };
                gridlotti.Children.Add(bdcodice);
                Grid.SetColumn(bdcodice, 0);
                Grid.SetRow(bdcodice, riga);

                TextBlock textblock2 = new TextBlock() { FontFamily = normalfont, FontSize = fonttable, Text = lotto.Lotto.DescArticolo, HorizontalTextAlignment = TextAlignment.Left, TextWrapping = TextWrapping.WrapWholeWords };
                txcodice = textblock2;
                bdcodice = new Border() { Child = txcodice, BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 0), Padding = new Thickness(margintable), Background = sfondo };
                gridlotti.Children.Add(bdcodice);
                Grid.SetColumn(bdcodice, 1);
                Grid.SetRow(bdcodice, riga);

                TextBlock txbarcode = new TextBlock() { FontFamily = normalfont, FontSize = fonttable, Text = lotto.Lotto.BarCode, HorizontalTextAlignment = TextAlignment.Center };
                bdcodice = new Border() { Child = txbarcode, BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 0), Padding = new Thickness(margintable), Background = sfondo };
                gridlotti.Children.Add(bdcodice);
                Grid.SetColumn(bdcodice, 2);
                Grid.SetRow(bdcodice, riga);

                // Column 3 holds a fixed "n." label and the package count moves to column 4, so
                // this layout needs eight columns, one more than the service layout.
                TextBlock txtcolli = new TextBlock() { FontFamily = normalfont, FontSize = fonttable, Text = $"n.", HorizontalTextAlignment = TextAlignment.Center };
                bdcodice = new Border() { Child = txtcolli, BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 0), Padding = new Thickness(margintable), Background = sfondo };
                gridlotti.Children.Add(bdcodice);
                Grid.SetColumn(bdcodice, 3);
                Grid.SetRow(bdcodice, riga);

                // Numeric cells are right-aligned in this branch, so figures line up by their last
                // digit, while the service branch centres them.
                TextBlock txcolli = new TextBlock() { FontFamily = normalfont, FontSize = fonttable, Text = lotto.NumeroColli.ToString(), HorizontalTextAlignment = TextAlignment.Right };
                bdcodice = new Border() { Child = txcolli, BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 0), Padding = new Thickness(margintable), Background = sfondo };
                gridlotti.Children.Add(bdcodice);
                Grid.SetColumn(bdcodice, 4);
                Grid.SetRow(bdcodice, riga);

                TextBlock txprezzo = new TextBlock() { FontFamily = normalfont, FontSize = fonttable, Text = lotto.Prezzo.ToString("c"), HorizontalTextAlignment = TextAlignment.Right };
                bdcodice = new Border() { Child = txprezzo, BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 0), Padding = new Thickness(margintable), Background = sfondo };
                gridlotti.Children.Add(bdcodice);
                Grid.SetColumn(bdcodice, 5);
                Grid.SetRow(bdcodice, riga);

                // The line total shown is Imponibile, formatted as currency like the unit price in
                // column 5.
                TextBlock txprezzotot = new TextBlock() { FontFamily = normalfont, FontSize = fonttable, Text = lotto.Imponibile.ToString("c"), HorizontalTextAlignment = TextAlignment.Right };
                bdcodice = new Border() { Child = txprezzotot, BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 0), Padding = new Thickness(margintable), Background = sfondo };
                gridlotti.Children.Add(bdcodice);
                Grid.SetColumn(bdcodice, 6);
                Grid.SetRow(bdcodice, riga);

                // The VAT column shows the Codice of the lot's VAT code entry.
                TextBlock txiva = new TextBlock() { FontFamily = normalfont, FontSize = fonttable, Text = lotto.Lotto.CodiceIVA.Codice, HorizontalTextAlignment = TextAlignment.Center };
                // Column 7 gets the right border that closes the eight-column table.
                bdcodice = new Border() { Child = txiva, BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 1, 0), Padding = new Thickness(margintable), Background = sfondo };
                gridlotti.Children.Add(bdcodice);
                Grid.SetColumn(bdcodice, 7);
                Grid.SetRow(bdcodice, riga);
            }
        }
    }
}
