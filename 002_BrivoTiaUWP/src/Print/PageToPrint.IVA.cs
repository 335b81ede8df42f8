/*
 * Builds the VAT summary box for a printed output document as a XAML Grid with four equal columns.
 * A shaded, underlined header row comes first. The body then depends on the customer's tax regime.
 * The ordinary regime gets one row per entry returned by DocExtensions.GetDettaglioIVA, a thin
 * divider and a totals row. The flat-rate regime gets one spanning exemption note, and any other
 * regime gets no body. A stamp-duty note follows when Bollo is positive, and a blank trailing row
 * always closes the grid. A single row counter decides where each element lands, so every
 * RowDefinition is added before the content placed in it.
 */
using BrivoTia.Models.Documenti;
using BrivoTia.UWP.Extensions;
using BrivoTia.Util;
using System.Linq;
using Windows.UI;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;
using static BrivoTia.Util.GenericExtensions.DateTimeExtensions;

namespace BrivoTia.UWP.Print
{
    public sealed partial class PageToPrint : Page
    {
        /// <summary>
        /// Returns a new Grid for the caller to place. colorebold is used for the outer frame, the
        /// header underlines and the divider, and sfondo fills the header cells only. doc.Cliente
        /// is dereferenced unconditionally when the regime is checked.
        /// </summary>
        private static Grid GetIVA(DocumentoUscita doc, SolidColorBrush colorebold, SolidColorBrush sfondo)
        {
            // The 1-pixel border on all four sides frames the whole summary, header and notes
            // included.
            Grid sommaryIVA = new Grid
            {
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1)
            };
            // Four star columns of weight 1.0 each take a quarter of the width. Header cells and
            // data cells line up by column index 0 to 3.
            sommaryIVA.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1.0, GridUnitType.Star)
            });
            sommaryIVA.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1.0, GridUnitType.Star)
            });
            sommaryIVA.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1.0, GridUnitType.Star)
            });
            sommaryIVA.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1.0, GridUnitType.Star)
            });

            //RowDefinition
            sommaryIVA.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1.0, GridUnitType.Auto)
            });

            // Every header and VAT cell uses this size. Only the stamp-duty note uses a larger
            // size of 10.
            var fontsizeC = 8d;

            TextBlock CodiceIVA = new TextBlock()
            {
                FontSize = fontsizeC,
                Text = "Cod. IVA",
                HorizontalTextAlignment = TextAlignment.Center
            };
            // Only the bottom edge has thickness, so each header cell draws an underline. Wrapping
            // the text in a Border is what lets sfondo fill the cell behind the label.
            Border vox1 = new Border()
            {
                Child = CodiceIVA,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(0, 0, 0, 1)
            };
            sommaryIVA.Children.Add(vox1);
            Grid.SetColumn(vox1, 0);
            Grid.SetRow(vox1, 0);

            TextBlock Imponibile = new TextBlock()
            {
                FontSize = fontsizeC,
                Text = "Imponibile",
                HorizontalTextAlignment = TextAlignment.Center
            };
            Border vox2 = new Border()
            {
                Child = Imponibile,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(0, 0, 0, 1)
            };
            sommaryIVA.Children.Add(vox2);
            Grid.SetColumn(vox2, 1);
            Grid.SetRow(vox2, 0);

            // The column header carries the percent sign because the rate values below are printed
            // without one.
            TextBlock AliquotaIVA = new TextBlock()
            {
                FontSize = fontsizeC,
                Text = "% iVA",
                HorizontalTextAlignment = TextAlignment.Center
            };

            Border vox3 = new Border()
            {
                Child = AliquotaIVA,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(0, 0, 0, 1)
            };
            sommaryIVA.Children.Add(vox3);
            Grid.SetColumn(vox3, 2);
            Grid.SetRow(vox3, 0);

            TextBlock Imposta = new TextBlock()
            {
                FontSize = fontsizeC,
                Text = "Imposta",
                HorizontalTextAlignment = TextAlignment.Center
            };
            Border vox4 = new Border()
            {
                Child = Imposta,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(0, 0, 0, 1)
            };
            sommaryIVA.Children.Add(vox4);
            Grid.SetColumn(vox4, 3);
            Grid.SetRow(vox4, 0);

            // Starts at 1 because row 0 holds the header. With two VAT entries, rows 1 and 2 hold
            // the entries, row 3 the divider and row 4 the totals. The counter then stands at 5,
            // where the stamp note or the trailing blank row goes.
            int counterRow = 1;
            // Only the ordinary and flat-rate regimes add a body. Any other value goes straight on
            // to the stamp-duty check.
            if (doc.Cliente.RegimeFiscale == RegimeFiscale.Ordinario)
            {
                // The result is walked once for the rows and again by each of the two Sum calls in
                // the totals row.
                var dettaglioIVA = DocExtensions.GetDettaglioIVA(doc);
                foreach (var iva in dettaglioIVA)
                {
                    // Each entry first adds its own auto-height row so that the four cells placed
                    // at counterRow have a row definition to occupy.
                    sommaryIVA.RowDefinitions.Add(new RowDefinition
                    {
                        Height = new GridLength(1.0, GridUnitType.Auto)
                    });

                    var codiceIVA = new TextBlock
                    {
                        FontSize = fontsizeC,
                        Text = iva.Codice,
                        HorizontalTextAlignment = TextAlignment.Center,
                        Padding = new Thickness(5, 3, 5, 3),
                    };
                    sommaryIVA.Children.Add(codiceIVA);
                    Grid.SetColumn(codiceIVA, 0);
                    Grid.SetRow(codiceIVA, counterRow);

                    // The c format renders the amount as currency using the current culture. It is
                    // right-aligned so that amounts line up in the column.
                    var imponibile = new TextBlock
                    {
                        FontSize = fontsizeC,
                        Text = $"{iva.Imponibile:c}",
                        HorizontalTextAlignment = TextAlignment.Right,
                        Padding = new Thickness(5, 3, 5, 3),
                    };
                    sommaryIVA.Children.Add(imponibile);
                    Grid.SetColumn(imponibile, 1);
                    Grid.SetRow(imponibile, counterRow);

                    var percentualeIVA = new TextBlock
                    {
                        FontSize = fontsizeC,
                        Text = $"{iva.Percentuale}",
                        HorizontalTextAlignment = TextAlignment.Right,
                        Padding = new Thickness(5, 3, 5, 3),
                    };
                    sommaryIVA.Children.Add(percentualeIVA);
                    Grid.SetColumn(percentualeIVA, 2);
                    Grid.SetRow(percentualeIVA, counterRow);

                    var importoIVA = new TextBlock
                    {
                        FontSize = fontsizeC,
                        Text = $"{iva.IVA:c}",
                        HorizontalTextAlignment = TextAlignment.Right,
                        Padding = new Thickness(5, 3, 5, 3),
                    };
                    sommaryIVA.Children.Add(importoIVA);
                    Grid.SetColumn(importoIVA, 3);
                    // Only the last cell of the entry post-increments the counter, so all four
                    // cells share one row and the next entry starts on the following one.
                    Grid.SetRow(importoIVA, counterRow++);
                }

                sommaryIVA.RowDefinitions.Add(new RowDefinition
                {
                    Height = new GridLength(1.0, GridUnitType.Auto)
                });

                // A filled Border with a fixed height of 1 acts as a horizontal rule. It spans all
                // four columns and is inset 10 on the left and right.
                Border border = new Border()
                {
                    Background = colorebold,
                    MinHeight = 1.0,
                    MaxHeight = 1.0,
                    Margin = new Thickness(10, 0, 10, 0)
                };

                sommaryIVA.Children.Add(border);
                Grid.SetColumn(border, 0);
                Grid.SetRow(border, counterRow++);
                Grid.SetColumnSpan(border, 4);

                sommaryIVA.RowDefinitions.Add(new RowDefinition
                {
                    Height = new GridLength(1.0, GridUnitType.Auto)
                });

                // The label sits in the code column of the totals row, which is placed at the
                // counter left after the divider.
                var totaleImposte = new TextBlock
                {
                    FontSize = fontsizeC,
                    Text = $"Totale imposte",
                    HorizontalTextAlignment = TextAlignment.Center
                };
                sommaryIVA.Children.Add(totaleImposte);
                Grid.SetColumn(totaleImposte, 0);
                Grid.SetRow(totaleImposte, counterRow);


                // Sums the taxable amounts of all entries. An empty detail list yields a
                // currency-formatted zero.
                var totaleImponibile = new TextBlock
                {
                    FontSize = fontsizeC,
                    Text = $"{dettaglioIVA.Sum(o => o.Imponibile):c}",
                    HorizontalTextAlignment = TextAlignment.Right
                };
                sommaryIVA.Children.Add(totaleImponibile);
                Grid.SetColumn(totaleImponibile, 1);
                Grid.SetRow(totaleImponibile, counterRow);


                // A single space keeps the rate column of the totals row empty, since the rates
                // are not totalled.
                var tmpPercentualeIVA = new TextBlock
                {
                    FontSize = fontsizeC,
                    Text = " ",
                    HorizontalTextAlignment = TextAlignment.Right
                };
                sommaryIVA.Children.Add(tmpPercentualeIVA);
                Grid.SetColumn(tmpPercentualeIVA, 2);
                Grid.SetRow(tmpPercentualeIVA, counterRow);


                var totaleImposta = new TextBlock
                {
                    FontSize = fontsizeC,
                    Text = $"{dettaglioIVA.Sum(o => o.IVA):c}",
                    HorizontalTextAlignment = TextAlignment.Right
                };
                sommaryIVA.Children.Add(totaleImposta);
                Grid.SetColumn(totaleImposta, 3);
                // The post-increment leaves counterRow pointing past the totals row for the stamp
                // note or the closing row.
                Grid.SetRow(totaleImposta, counterRow++);
            }
            else if (doc.Cliente.RegimeFiscale == RegimeFiscale.Forfettario)
            {
                // The flat-rate branch uses one auto row whose note spans all four columns in
                // place of the per-rate breakdown.
                sommaryIVA.RowDefinitions.Add(new RowDefinition
                {
                    Height = new GridLength(1.0, GridUnitType.Auto)
                });

                var noIVA = new TextBlock
                {
                    FontSize = fontsizeC,
                    Text = $"NON IMPONIBILE ART.41 DL 331/93 C.1 L.A.",
                    HorizontalTextAlignment = TextAlignment.Center,
                    Padding = new Thickness(5, 3, 5, 3),
                };
                sommaryIVA.Children.Add(noIVA);
                Grid.SetColumn(noIVA, 0);
                Grid.SetRow(noIVA, counterRow++);
                Grid.SetColumnSpan(noIVA, 4);
            }


            #region Bollo
            // Stamp duty prints only when Bollo is strictly greater than zero. A zero or negative
            // value adds nothing.
            if (doc.Bollo > 0)
            {
                // Unlike the data rows, this row uses star height, so it shares any extra height
                // the grid is given with the closing row.
                sommaryIVA.RowDefinitions.Add(new RowDefinition
                {
                    Height = new GridLength(1.0, GridUnitType.Star)
                });

                // The bold text of size 10 sits in a Run inside a Paragraph inside a
                // RichTextBlock. It is left-aligned, unlike the centred or right-aligned cells
                // above.
                var boldFtNumero = new Run() { FontSize = 10, Text = $"Imposta di bollo assolta in modo virtuale ai sensi dell'Art. 15 del d.p.r. 642/1972 del DM 17/06/2014.", FontWeight = FontWeights.Bold };
                Paragraph paragrafo = new Paragraph();
                paragrafo.Inlines.Add(boldFtNumero);

                RichTextBlock richtextboldRiferimentoFT = new RichTextBlock
                {
                    HorizontalTextAlignment = TextAlignment.Left
                };
                richtextboldRiferimentoFT.Blocks.Add(paragrafo);


                sommaryIVA.Children.Add(richtextboldRiferimentoFT);
                Grid.SetColumn(richtextboldRiferimentoFT, 0);
                // Spans all four columns and advances the counter so that the closing row lands
                // below it.
                Grid.SetRow(richtextboldRiferimentoFT, counterRow++);
                Grid.SetColumnSpan(richtextboldRiferimentoFT, 4);
            }

            #endregion

            // This closing star row is added on every path. Its single-space text gives it a line
            // of height as bottom padding inside the frame.
            sommaryIVA.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1.0, GridUnitType.Star)
            });

            var lastEmptyLine = new TextBlock
            {
                FontSize = fontsizeC,
                Text = $" ",
                HorizontalTextAlignment = TextAlignment.Right
            };
            sommaryIVA.Children.Add(lastEmptyLine);
            Grid.SetColumn(lastEmptyLine, 0);
            // There is no increment here because nothing else is placed after this row.
            Grid.SetRow(lastEmptyLine, counterRow);

            return sommaryIVA;
        }
    }
}
