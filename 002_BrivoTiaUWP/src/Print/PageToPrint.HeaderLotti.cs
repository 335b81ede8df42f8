/*
 * Builds the heading of the line-items table for a printed outgoing document by adding column and
 * row definitions to the given UWP Grid, filling row 0 with bordered caption cells and possibly
 * appending one or two full-width bold rows under it. The document decides the layout: IsServizio
 * picks a seven-column header, otherwise Causale picks either a fourteen-column Arial layout or an
 * eight-column one, and those two share the same eight captions. A fiscal notice row follows for
 * documents dated 2019 or later with one of three causali, and a note row follows whenever Note
 * has text. The caller's two brushes and the size flag are applied to every cell, so colour and
 * the 10/8 point size are set in one place.
 */
using BrivoTia.Extensions;
using BrivoTia.Models.Documenti;
using BrivoTia.Services.Interfaces;
using BrivoTia.Views.Documenti;
using System;
using System.Linq;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Xamarin.Forms;

namespace BrivoTia.UWP.Print
{
    public sealed partial class PageToPrint : Windows.UI.Xaml.Controls.Page
    {

        /// <summary>
        /// Writes into gridlotti instead of returning a new element, and places every cell at fixed
        /// column indices and at row 0, so the grid should have no row or column definitions before
        /// the call; otherwise the captions would share row 0 with existing content and the
        /// spanning rows would also cover the earlier columns. Every type is written with its full
        /// Windows.UI.Xaml name because Xamarin.Forms is imported too and has types with the same
        /// short names, such as Grid, ColumnDefinition, RowDefinition and Thickness, which would
        /// make the short names ambiguous.
        /// </summary>
        internal static void AddHeaderLotti(DocumentoUscita doc, Windows.UI.Xaml.Controls.Grid gridlotti, Windows.UI.Xaml.Media.SolidColorBrush colorebold, Windows.UI.Xaml.Media.SolidColorBrush sfondo, bool piccolo = false)
        {
            // Default XAML font for the header captions; only the DaCommercialista layout replaces
            // it with Arial, and the two appended full-width rows never read this variable.
            var fontf = Windows.UI.Xaml.Media.FontFamily.XamlAutoFontFamily;

            // Service documents get their own seven-column header, with a code column and a
            // taxable amount column and no batch column.
            if (doc.IsServizio)
            {
                // Star weights 2, 6, 1, 1, 1, 1, 1 add up to 13, so on a 650-pixel-wide grid the
                // description column gets 6/13 of it, 300 pixels, and each of the five narrow
                // columns gets 50.
                gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(2, Windows.UI.Xaml.GridUnitType.Star) });
                gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(6, Windows.UI.Xaml.GridUnitType.Star) });
                gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(1, Windows.UI.Xaml.GridUnitType.Star) });
                gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(1, Windows.UI.Xaml.GridUnitType.Star) });
                gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(1, Windows.UI.Xaml.GridUnitType.Star) });
                gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(1, Windows.UI.Xaml.GridUnitType.Star) });
                gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(1, Windows.UI.Xaml.GridUnitType.Star) });
                // A single Auto-height row that grows to the tallest caption; it is row 0, and all
                // seven captions below go into it.
                gridlotti.RowDefinitions.Add(new Windows.UI.Xaml.Controls.RowDefinition() { Height = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(1, Windows.UI.Xaml.GridUnitType.Auto) });

                // 10 points normally and 8 when piccolo is true; the same rule is repeated in the
                // other branch and in both appended rows.
                double fontsize = 10;

                if (piccolo)

                    fontsize = 8;

                // TextBlock draws no border or background of its own, so each caption is wrapped
                // in a Border that supplies the fill and the grid lines.
                var ltit = new Windows.UI.Xaml.Controls.TextBlock
                {
                    FontFamily = fontf,
                    FontSize = fontsize,
                    Text = "Codice",
                    HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center,
                };
                // Thickness runs left, top, right, bottom: the right edge stays at 0 so the next
                // cell's left edge draws the single shared divider instead of two 1-pixel lines
                // side by side.
                var b = new Windows.UI.Xaml.Controls.Border
                {
                    Child = ltit,
                    Background = sfondo,
                    BorderBrush = colorebold,
                    BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1),
                };
                // Grid.SetColumn and Grid.SetRow set attached properties, so they can come before
                // or after adding the child; the order here does not change where the cell lands.
                gridlotti.Children.Add(b);
                Windows.UI.Xaml.Controls.Grid.SetColumn(b, 0);
                Windows.UI.Xaml.Controls.Grid.SetRow(b, 0);

                ltit = new Windows.UI.Xaml.Controls.TextBlock
                {
                    FontFamily = fontf,
                    FontSize = fontsize,
                    Text = "Descrizione merce o servizio",
                    HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center,
                };
                b = new Windows.UI.Xaml.Controls.Border
                {
                    Child = ltit,
                    Background = sfondo,
                    BorderBrush = colorebold,
                    BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1),

                };
                gridlotti.Children.Add(b);
                Windows.UI.Xaml.Controls.Grid.SetColumn(b, 1);
                Windows.UI.Xaml.Controls.Grid.SetRow(b, 0);

                ltit = new Windows.UI.Xaml.Controls.TextBlock
                {
                    FontFamily = fontf,
                    FontSize = fontsize,
                    Text = "Unità di misura",
                    HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center,
                };
                b = new Windows.UI.Xaml.Controls.Border
                {
                    Child = ltit,
                    Background = sfondo,
                    BorderBrush = colorebold,
                    BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1),
                };
                gridlotti.Children.Add(b);
                Windows.UI.Xaml.Controls.Grid.SetColumn(b, 2);
                Windows.UI.Xaml.Controls.Grid.SetRow(b, 0);

                ltit = new Windows.UI.Xaml.Controls.TextBlock
                {
                    FontFamily = fontf,
                    FontSize = fontsize,
                    Text = "Quantità",
                    HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center,
                };

                b = new Windows.UI.Xaml.Controls.Border
                {
                    Child = ltit,
                    Background = sfondo,
                    BorderBrush = colorebold,
                    BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1),
                };
                gridlotti.Children.Add(b);
                Windows.UI.Xaml.Controls.Grid.SetColumn(b, 3);
                Windows.UI.Xaml.Controls.Grid.SetRow(b, 0);

                ltit = new Windows.UI.Xaml.Controls.TextBlock
                {
                    FontFamily = fontf,
                    FontSize = fontsize,
                    Text = "Prezzo",
                    HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center,
                };
                b = new Windows.UI.Xaml.Controls.Border
                {
                    Child = ltit,
                    Background = sfondo,
                    BorderBrush = colorebold,
                    BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1),
                };
                gridlotti.Children.Add(b);
                Windows.UI.Xaml.Controls.Grid.SetColumn(b, 4);
                Windows.UI.Xaml.Controls.Grid.SetRow(b, 0);

                ltit = new Windows.UI.Xaml.Controls.TextBlock
                {
                    FontFamily = fontf,
                    FontSize = fontsize,
                    Text = "Imponibile",
                    HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center,
                };
                b = new Windows.UI.Xaml.Controls.Border
                {
                    Child = ltit,
                    Background = sfondo,
                    BorderBrush = colorebold,
                    BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1),
                };
                gridlotti.Children.Add(b);
                Windows.UI.Xaml.Controls.Grid.SetColumn(b, 5);
                Windows.UI.Xaml.Controls.Grid.SetRow(b, 0);

                ltit = new Windows.UI.Xaml.Controls.TextBlock
                {
                    FontFamily = fontf,
                    FontSize = fontsize,
                    Text = "Codice IVA",
                    HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center,
                };

                // Last caption of the row, so it is the only one with a right border, closing the
                // box that the earlier cells leave open on their right side.
                b = new Windows.UI.Xaml.Controls.Border
                {
                    Child = ltit,
                    Background = sfondo,
                    BorderBrush = colorebold,
                    BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 1, 1),
                };
                gridlotti.Children.Add(b);
                Windows.UI.Xaml.Controls.Grid.SetColumn(b, 6);
                Windows.UI.Xaml.Controls.Grid.SetRow(b, 0);
            }
            else
            {
                // Non-service documents: DaCommercialista gets a fourteen-column grid in Arial and
                // every other causale an eight-column one, while the eight captions that follow
                // are the same for both.
                if (doc.Causale == CausaleDocumentoUscita.DaCommercialista)
                {
                    // Changes the font only for the captions created in this branch; the notice
                    // and note rows do not read fontf.
                    fontf = new Windows.UI.Xaml.Media.FontFamily("Arial");
                    // Fourteen star weights adding up to 31.5; on a 630-pixel grid the description
                    // column gets 7/31.5 of it, 140 pixels. Columns with weight 0 get no share of
                    // the width. Captions go only into columns 0 to 7, so columns 8 to 13 stay
                    // empty in the header row, although the spanned rows below still cover them.
                    gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(2.5, Windows.UI.Xaml.GridUnitType.Star) });
                    gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(7, Windows.UI.Xaml.GridUnitType.Star) });
                    gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(3, Windows.UI.Xaml.GridUnitType.Star) });
                    gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(2, Windows.UI.Xaml.GridUnitType.Star) });
                    gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(2, Windows.UI.Xaml.GridUnitType.Star) });
                    gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(0, Windows.UI.Xaml.GridUnitType.Star) });
                    gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(2, Windows.UI.Xaml.GridUnitType.Star) });
                    gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(3, Windows.UI.Xaml.GridUnitType.Star) });
                    gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(2, Windows.UI.Xaml.GridUnitType.Star) });
                    gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(3, Windows.UI.Xaml.GridUnitType.Star) });
                    gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(3, Windows.UI.Xaml.GridUnitType.Star) });
                    gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(0, Windows.UI.Xaml.GridUnitType.Star) });
                    gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(2, Windows.UI.Xaml.GridUnitType.Star) });
                    gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(0, Windows.UI.Xaml.GridUnitType.Star) });


                }
                else
                {
                    // Eight star weights adding up to 10: the description column takes 3/10 of the
                    // width and each of the other seven takes 1/10, so a 500-pixel grid gives 150
                    // and 50 pixels.
                    gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(1, Windows.UI.Xaml.GridUnitType.Star) });
                    gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(3, Windows.UI.Xaml.GridUnitType.Star) });
                    gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(1, Windows.UI.Xaml.GridUnitType.Star) });
                    gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(1, Windows.UI.Xaml.GridUnitType.Star) });
                    gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(1, Windows.UI.Xaml.GridUnitType.Star) });
                    gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(1, Windows.UI.Xaml.GridUnitType.Star) });
                    gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(1, Windows.UI.Xaml.GridUnitType.Star) });
                    gridlotti.ColumnDefinitions.Add(new Windows.UI.Xaml.Controls.ColumnDefinition() { Width = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(1, Windows.UI.Xaml.GridUnitType.Star) });
                }

                // Header row shared by both non-service layouts, again row 0 with Auto height.
                gridlotti.RowDefinitions.Add(new Windows.UI.Xaml.Controls.RowDefinition() { Height = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(1, Windows.UI.Xaml.GridUnitType.Auto) });

                double fontsize = 10;

                if (piccolo)

                    fontsize = 8;

                // Captions 0 to 7 are placed in column order; unlike the service layout they
                // include a Lotto column between the description and the unit of measure.
                var ltit = new Windows.UI.Xaml.Controls.TextBlock
                {
                    FontFamily = fontf,
                    FontSize = fontsize,
                    Text = "Articolo",
                    HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center,
                };
                var b = new Windows.UI.Xaml.Controls.Border
                {
                    Child = ltit,
                    Background = sfondo,
                    BorderBrush = colorebold,
                    BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1),
                };
                gridlotti.Children.Add(b);
                Windows.UI.Xaml.Controls.Grid.SetColumn(b, 0);
                Windows.UI.Xaml.Controls.Grid.SetRow(b, 0);

                ltit = new Windows.UI.Xaml.Controls.TextBlock
                {
                    FontFamily = fontf,
                    FontSize = fontsize,
                    Text = "Descrizione merce o servizio",
                    HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center,
                };
                b = new Windows.UI.Xaml.Controls.Border
                {
                    Child = ltit,
                    Background = sfondo,
                    BorderBrush = colorebold,
                    BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1),

                };
                gridlotti.Children.Add(b);
                Windows.UI.Xaml.Controls.Grid.SetColumn(b, 1);
                Windows.UI.Xaml.Controls.Grid.SetRow(b, 0);

                ltit = new Windows.UI.Xaml.Controls.TextBlock
                {
                    FontFamily = fontf,
                    FontSize = fontsize,
                    Text = "Lotto",
                    HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center,
                };
                b = new Windows.UI.Xaml.Controls.Border
                {
                    Child = ltit,
                    Background = sfondo,
                    BorderBrush = colorebold,
                    BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1),
                };
                gridlotti.Children.Add(b);
                Windows.UI.Xaml.Controls.Grid.SetColumn(b, 2);
                Windows.UI.Xaml.Controls.Grid.SetRow(b, 0);

                ltit = new Windows.UI.Xaml.Controls.TextBlock
                {
                    FontFamily = fontf,
                    FontSize = fontsize,
                    Text = "U.M.",
                    HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center,
                };
                b = new Windows.UI.Xaml.Controls.Border
                {
                    Child = ltit,
                    Background = sfondo,
                    BorderBrush = colorebold,
                    BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1),
                };
                gridlotti.Children.Add(b);
                Windows.UI.Xaml.Controls.Grid.SetColumn(b, 3);
                Windows.UI.Xaml.Controls.Grid.SetRow(b, 0);

                ltit = new Windows.UI.Xaml.Controls.TextBlock
                {
                    FontFamily = fontf,
                    FontSize = fontsize,
                    Text = "Quantità",
                    HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center,
                };

                b = new Windows.UI.Xaml.Controls.Border
                {
                    Child = ltit,
                    Background = sfondo,
                    BorderBrush = colorebold,
                    BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1),
                };
                gridlotti.Children.Add(b);
                Windows.UI.Xaml.Controls.Grid.SetColumn(b, 4);
                Windows.UI.Xaml.Controls.Grid.SetRow(b, 0);

                ltit = new Windows.UI.Xaml.Controls.TextBlock
                {
                    FontFamily = fontf,
                    FontSize = fontsize,
                    Text = "Prezzo",
                    HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center,
                };
                b = new Windows.UI.Xaml.Controls.Border
                {
                    Child = ltit,
                    Background = sfondo,
                    BorderBrush = colorebold,
                    BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1),
                };
                gridlotti.Children.Add(b);
                Windows.UI.Xaml.Controls.Grid.SetColumn(b, 5);
                Windows.UI.Xaml.Controls.Grid.SetRow(b, 0);

                ltit = new Windows.UI.Xaml.Controls.TextBlock
                {
                    FontFamily = fontf,
                    FontSize = fontsize,
                    Text = "Importo",
                    HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center,
                };
                b = new Windows.UI.Xaml.Controls.Border
                {
                    Child = ltit,
                    Background = sfondo,
                    BorderBrush = colorebold,
                    BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1),
                };
                gridlotti.Children.Add(b);
                Windows.UI.Xaml.Controls.Grid.SetColumn(b, 6);
                Windows.UI.Xaml.Controls.Grid.SetRow(b, 0);

                ltit = new Windows.UI.Xaml.Controls.TextBlock
                {
                    FontFamily = fontf,
                    FontSize = fontsize,
                    Text = "IVA",
                    HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center,
                };

                // Closing cell of the eight, and the only one with a right border.
                b = new Windows.UI.Xaml.Controls.Border
                {
                    Child = ltit,
                    Background = sfondo,
                    BorderBrush = colorebold,
                    BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 1, 1),
                };
                gridlotti.Children.Add(b);
                Windows.UI.Xaml.Controls.Grid.SetColumn(b, 7);
                Windows.UI.Xaml.Controls.Grid.SetRow(b, 0);
            }

            // Next free row under the header. The notice block advances it, so a note goes into
            // row 2 when the notice is shown and into row 1 otherwise.
            int row = 1;

            // The notice appears only when the document's Data year is 2019 or later and the
            // causale is one of the three listed. For example, a CessioneBeni document dated 2018,
            // or a DaCommercialista document of any year, gets no notice row.
            if (doc.Data.Year >= 2019&&(doc.Causale==CausaleDocumentoUscita.CessioneBeni||doc.Causale==CausaleDocumentoUscita.daCommercialistaAssoggettataImposta|| doc.Causale == CausaleDocumentoUscita.CessioneBeni_AssoggettataBolloVirtuale))
            {
                // Declared as int and assigned to the double FontSize through an implicit
                // conversion; it is 10 or 8, as for the captions.
                int fonsize = 10;
                if (piccolo)
                    fonsize = 8;
                // Inner padding in pixels on all four sides of the notice text.
                int margin = 3;
                // Adds an Auto row only when the notice is shown, so the number of row definitions
                // keeps up with the row index used below.
                gridlotti.RowDefinitions.Add(new Windows.UI.Xaml.Controls.RowDefinition() { Height = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(1, Windows.UI.Xaml.GridUnitType.Auto) });

                // Fixed Italian text, shown in bold with no FontFamily set, so it uses the
                // TextBlock default rather than fontf.
                var vtit = "DOCUMENTO NON VALIDO AI FINI FISCALI. FATTURA RECAPITATA NELLA VOSTRA AREA RISERVATA AGENZIA DELL'ENTRATE";
                var ltit = new Windows.UI.Xaml.Controls.TextBlock
                {
                    FontSize = fonsize,
                    Text = vtit,
                    HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left,
                    FontWeight = Windows.UI.Text.FontWeights.Bold
                };
                // Only left and right borders and no background: the box carries the table's outer
                // edges downward without drawing the header's bottom line again or filling with
                // the header colour.
                var b = new Windows.UI.Xaml.Controls.Border
                {
                    Child = ltit,
                    BorderBrush = colorebold,
                    BorderThickness = new Windows.UI.Xaml.Thickness(1, 0, 1, 0),
                    Padding = new Windows.UI.Xaml.Thickness(margin, margin, margin, margin),

                };
                gridlotti.Children.Add(b);
                Windows.UI.Xaml.Controls.Grid.SetColumn(b, 0);
                // Places the notice at row 1 and then moves row to 2, so a following note does not
                // overlap it.
                Windows.UI.Xaml.Controls.Grid.SetRow(b, row++);
                // Spans every column the grid now has: seven, eight or fourteen, depending on the
                // layout chosen above.
                Windows.UI.Xaml.Controls.Grid.SetColumnSpan(b, gridlotti.ColumnDefinitions.Count);


            }

            // A null or empty Note adds nothing; any other text gets its own row, even text made
            // only of spaces.
            if (!string.IsNullOrEmpty(doc.Note))
            {
                int fonsize = 10;
                if (piccolo)
                    fonsize = 8;
                int margin = 3;
                // One more Auto row, so the grid ends with three rows when the notice is present
                // and two when it is not.
                gridlotti.RowDefinitions.Add(new Windows.UI.Xaml.Controls.RowDefinition() { Height = Windows.UI.Xaml.GridLengthHelper.FromValueAndType(1, Windows.UI.Xaml.GridUnitType.Auto) });
                // The note text is shown unchanged, bold and left-aligned, at the same 10 or 8
                // point size.
                var ltit = new Windows.UI.Xaml.Controls.TextBlock
                {
                    FontSize = fonsize,
                    Text = doc.Note,
                    HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left,
                    FontWeight = Windows.UI.Text.FontWeights.Bold
                };
                // Same side-only border and 3-pixel padding as the notice, so the stacked rows
                // read as one continuous box under the header.
                var b = new Windows.UI.Xaml.Controls.Border
                {
                    Child = ltit,
                    BorderBrush = colorebold,
                    BorderThickness = new Windows.UI.Xaml.Thickness(1, 0, 1, 0),
                    Padding = new Windows.UI.Xaml.Thickness(margin, margin, margin, margin),

                };
                gridlotti.Children.Add(b);
                Windows.UI.Xaml.Controls.Grid.SetColumn(b, 0);
                // Uses row without incrementing it, because this method adds nothing below the
                // note.
                Windows.UI.Xaml.Controls.Grid.SetRow(b, row);
                // Same full-width span as the notice row, covering every column definition in the
                // grid.
                Windows.UI.Xaml.Controls.Grid.SetColumnSpan(b, gridlotti.ColumnDefinitions.Count);


            }


        }
    }
}
