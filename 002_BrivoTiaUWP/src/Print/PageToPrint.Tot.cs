/*
 * Builds the block of totals boxes for a printed outgoing document as a one-column grid of
 * stacked, bordered cells. The document's causale picks one of two layouts: deferred receipts show
 * paid, unpaid and total amounts, and every other document shows taxable amount, VAT, optional
 * deposit and extra-cost cells, then the document total. Each cell is built the same way: a small
 * normal-weight label, a line break, then a larger bold amount, right-aligned in a RichTextBlock
 * inside a Border. A running row counter places each cell under the previous one, and only the
 * final total cell gets the background brush.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Path = System.IO.Path;
using BrivoTia.Models.Articoli.Dettagli;
using BrivoTia.Models.Documenti.Dettagli;
using BrivoTia.Models.Noleggio.Dettagli;
using BrivoTia.ViewModels.Documenti;
using BrivoTia.Models.Articoli;
using BrivoTia.Models.Documenti;
using BrivoTia.Models.Noleggio;

namespace BrivoTia.UWP.Print
{
    public sealed partial class PageToPrint : Page
    {
        /// <summary>
        /// Returns a new, unparented grid that the caller must place in the page. colorebold is
        /// used only as the border brush of every cell, and sfondo only as the background of the
        /// last cell. Amounts use the "c" currency format of the current culture.
        /// </summary>
        private static Grid GetTot(DocumentoUscita doc, SolidColorBrush colorebold, SolidColorBrush sfondo)
        {
            Grid t = new Grid();
            // One star-sized column, so every cell spans the full width given to the grid.
            t.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // Index of the next free row; each cell is placed at the current value and then
            // increments it, so cells stack in the order they are built.
            int row = 0;
            // Deferred receipts always produce exactly three rows; every other causale produces
            // three to five, depending on the flags checked below.
            if (doc.Causale == CausaleDocumentoUscita.CorrispettiviDifferiti)
            {
                // Each cell adds an Auto-height row first, so the row exists before Grid.SetRow
                // points the cell at it and the row fits the text height.
                t.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                Border borderIM = new Border
                {
                    BorderBrush = colorebold,
                    BorderThickness = new Thickness(1d, 1d, 1d, 1d)
                };
                Paragraph imPV = new Paragraph();
                Run run = new Run { FontSize = 8 };
                // The trailing carriage return breaks the paragraph, so the label sits above the
                // amount within the same RichTextBlock.
                run.Text = "Corrispettivo pagato:\r";
                run.FontWeight = FontWeights.Normal;
                imPV.Inlines.Add(run);
                // The paid amount is the whole document total, so this cell always shows the same
                // value as the total cell below.
                run = new Run { FontSize = 12, Text = $"{doc.Totale:c}" };
                run.FontWeight = FontWeights.Bold;
                imPV.Inlines.Add(run);
                RichTextBlock imPVTextBlock = new RichTextBlock { HorizontalTextAlignment = TextAlignment.Right };
                imPVTextBlock.Blocks.Add(imPV);
                borderIM.Child = imPVTextBlock;
                t.Children.Add(borderIM);
                Grid.SetColumn(borderIM, 0);
                // Post-increment assigns row 0 here and leaves the counter at 1 for the next cell.
                Grid.SetRow(borderIM, row++);

                t.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                borderIM = new Border
                {
                    BorderBrush = colorebold,
                    BorderThickness = new Thickness(1d, 1d, 1d, 1d)
                };
                imPV = new Paragraph();
                run = new Run { FontSize = 8 };
                run.Text = "Corrispettivo non pagato:\r";
                run.FontWeight = FontWeights.Normal;
                imPV.Inlines.Add(run);
                // The unpaid amount is the literal 0 formatted as currency, not a field of the
                // document.
                run = new Run { FontSize = 12, Text = $"{0:c}" };
                run.FontWeight = FontWeights.Bold;
                imPV.Inlines.Add(run);
                imPVTextBlock = new RichTextBlock { HorizontalTextAlignment = TextAlignment.Right };
                imPVTextBlock.Blocks.Add(imPV);
                borderIM.Child = imPVTextBlock;
                t.Children.Add(borderIM);
                Grid.SetColumn(borderIM, 0);
                Grid.SetRow(borderIM, row++);

                t.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                // Only this closing total cell sets Background, which sets it apart from the cells
                // above it.
                borderIM = new Border
                {
                    BorderBrush = colorebold,
                    BorderThickness = new Thickness(1d, 1d, 1d, 1d),
                    Background = sfondo
                };
                imPV = new Paragraph();
                run = new Run { FontSize = 8 };
                run.Text = "Totale corrispettivo:\r";
                run.FontWeight = FontWeights.Normal;
                imPV.Inlines.Add(run);
                run = new Run { FontSize = 12, Text = $"{doc.Totale:c}" };
                run.FontWeight = FontWeights.Bold;
                imPV.Inlines.Add(run);
                imPVTextBlock = new RichTextBlock { HorizontalTextAlignment = TextAlignment.Right };
                imPVTextBlock.Blocks.Add(imPV);
                borderIM.Child = imPVTextBlock;
                t.Children.Add(borderIM);
                Grid.SetColumn(borderIM, 0);
                Grid.SetRow(borderIM, row++);
            }
            else
            {
                // Non-deferred documents start with the taxable amount and VAT cells, which are
                // always present.
                t.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                Border borderIM = new Border
                {
                    BorderBrush = colorebold,
                    BorderThickness = new Thickness(1d, 1d, 1d, 1d)
                };
                Paragraph imPV = new Paragraph();
                Run run = new Run { FontSize = 8 };
                run.Text = "imponibile:\r";
                run.FontWeight = FontWeights.Normal;
                imPV.Inlines.Add(run);
                run = new Run { FontSize = 12, Text = $"{doc.Imponibile:c}" };
                run.FontWeight = FontWeights.Bold;
                imPV.Inlines.Add(run);
                RichTextBlock imPVTextBlock = new RichTextBlock { HorizontalTextAlignment = TextAlignment.Right };
                imPVTextBlock.Blocks.Add(imPV);
                borderIM.Child = imPVTextBlock;
                t.Children.Add(borderIM);
                Grid.SetColumn(borderIM, 0);
                Grid.SetRow(borderIM, row++);

                t.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                borderIM = new Border
                {
                    BorderBrush = colorebold,
                    BorderThickness = new Thickness(1d, 1d, 1d, 1d)
                };
                imPV = new Paragraph();
                run = new Run { FontSize = 8 };
                run.Text = "totale IVA:\r";
                run.FontWeight = FontWeights.Normal;
                imPV.Inlines.Add(run);
                // doc.IVA is shown as stored, not derived here from the taxable amount.
                run = new Run { FontSize = 12, Text = $"{doc.IVA:c}" };
                run.FontWeight = FontWeights.Bold;
                imPV.Inlines.Add(run);
                imPVTextBlock = new RichTextBlock { HorizontalTextAlignment = TextAlignment.Right };
                imPVTextBlock.Blocks.Add(imPV);
                borderIM.Child = imPVTextBlock;
                t.Children.Add(borderIM);
                Grid.SetColumn(borderIM, 0);
                Grid.SetRow(borderIM, row++);

                // Service documents skip the deposit cell; all other documents get it.
                if (!doc.IsServizio)
                {
                    t.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    borderIM = new Border
                    {
                        BorderBrush = colorebold,
                        BorderThickness = new Thickness(1d, 1d, 1d, 1d)
                    };
                    imPV = new Paragraph();
                    run = new Run { FontSize = 8 };
                    // This cell holds only the label run, with no amount, so the printed box shows
                    // just the text.
                    run.Text = "cauzioni:\r";
                    run.FontWeight = FontWeights.Normal;
                    imPV.Inlines.Add(run);
                    imPVTextBlock = new RichTextBlock { HorizontalTextAlignment = TextAlignment.Right };
                    imPVTextBlock.Blocks.Add(imPV);
                    borderIM.Child = imPVTextBlock;
                    t.Children.Add(borderIM);
                    Grid.SetColumn(borderIM, 0);
                    Grid.SetRow(borderIM, row++);
                }

                // Stamp duty is folded into the extra costs; for example, CostiAccessori 0 and
                // Bollo 2 gives 2 > 0, so one cell showing 2 in currency appears. When the sum is
                // zero or negative, no row is added and the total moves up.
                if (doc.CostiAccessori + doc.Bollo > 0)
                {
                    t.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    borderIM = new Border
                    {
                        BorderBrush = colorebold,
                        BorderThickness = new Thickness(1d, 1d, 1d, 1d)
                    };
                    imPV = new Paragraph();
                    run = new Run { FontSize = 8 };
                    run.Text = "costi accessori:\r";
                    run.FontWeight = FontWeights.Normal;
                    imPV.Inlines.Add(run);
                    // The same sum tested above is printed, so the cell never shows a value
                    // different from the one that made it appear.
                    run = new Run { FontSize = 12, Text = $"{doc.CostiAccessori + doc.Bollo:c}" };
                    run.FontWeight = FontWeights.Bold;
                    imPV.Inlines.Add(run);
                    imPVTextBlock = new RichTextBlock { HorizontalTextAlignment = TextAlignment.Right };
                    imPVTextBlock.Blocks.Add(imPV);
                    borderIM.Child = imPVTextBlock;
                    t.Children.Add(borderIM);
                    Grid.SetColumn(borderIM, 0);
                    Grid.SetRow(borderIM, row++);
                }

                // The total cell always comes last. For a service document with no extra costs, it
                // lands in row 2, after the taxable amount and VAT cells.
                t.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                borderIM = new Border
                {
                    BorderBrush = colorebold,
                    BorderThickness = new Thickness(1d, 1d, 1d, 1d),
                    Background = sfondo
                };
                imPV = new Paragraph();
                run = new Run { FontSize = 8 };
                run.Text = "totale documento:\r";
                run.FontWeight = FontWeights.Normal;
                imPV.Inlines.Add(run);
                // The total is doc.Totale as stored; it is not recomputed from the cells above, so
                // it need not equal their sum.
                run = new Run { FontSize = 12, Text = $"{doc.Totale:c}" };
                run.FontWeight = FontWeights.Bold;
                imPV.Inlines.Add(run);
                imPVTextBlock = new RichTextBlock { HorizontalTextAlignment = TextAlignment.Right };
                imPVTextBlock.Blocks.Add(imPV);
                borderIM.Child = imPVTextBlock;
                t.Children.Add(borderIM);
                Grid.SetColumn(borderIM, 0);
                Grid.SetRow(borderIM, row++);
            }
            // Both branches fall through to here, so the grid always has at least three rows.
            return t;
        }
    }
}
