/*
 * Builds the totals block printed at the foot of an outgoing document as a XAML Grid, assembled in
 * code rather than markup. GetTotali picks one of two layouts from the document's Causale: boxed
 * cells over three rows for CambioColli, or a three-column totals area for every other causale. In
 * the second layout the helpers GetTot, GetIVA, GetIVADettaglio and GetImballi supply the cell
 * contents, and this method only decides which of them appear and where. Each call builds and
 * returns a new Grid and keeps no state between calls.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace BrivoTia.UWP.Print
{
    /// <summary>
    /// Pagina vuota che può essere utilizzata autonomamente oppure per l'esplorazione all'interno di un frame.
    /// </summary>
    public sealed partial class PageToPrint : Page
    {
        /// <summary>
        /// Returns a new Grid for doc. colorebold is used for every border and separator drawn
        /// here, while sfondo is only forwarded to the helper grids in the non-CambioColli layout.
        /// doc.DatiSpedizione and doc.Cliente are read only on the CambioColli path, so only that
        /// path dereferences them.
        /// </summary>
        internal static Grid GetTotali(Models.Documenti.DocumentoUscita doc, SolidColorBrush colorebold, SolidColorBrush sfondo)
        {
            Grid gridTotali = new Grid();
            
            // CambioColli gets its own card layout with packages, weight, customer and date. Every
            // other causale falls through to the VAT and totals layout in the else branch.
            if (doc.Causale == Models.Documenti.CausaleDocumentoUscita.CambioColli) //aggiungo peso e numero colli in caso di cambio colli
            {
                // Three equal star columns: on a 600 px wide area, each of the three cells gets
                // 200 px.
                gridTotali.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                gridTotali.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                gridTotali.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                // Only the first row is defined here. Rows 1 and 2 are added just before their
                // elements are placed, so each Grid.SetRow below points at a row that already
                // exists.
                gridTotali.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

                //aggiungo la cella dei colli
                Border butxper = new Border
                {
                    BorderBrush = colorebold,
                    BorderThickness = new Thickness(1.0, 1.0, 1.0, 1.0),
                };
                Paragraph nomeTot5per = new Paragraph();
                // Each cell follows the same pattern: a small 8 pt label ending in a carriage
                // return, then the value in bold 16 pt on the next line, centred inside a 1 px
                // border.
                nomeTot5per.Inlines.Add(new Run { Text = "Colli:\r", FontSize = 8, FontWeight = FontWeights.Normal });
                nomeTot5per.Inlines.Add(new Run { Text = string.Format("{0}", doc.DatiSpedizione.NumeroColli), FontSize = 16, FontWeight = FontWeights.Bold });
                RichTextBlock rtbfinper = new RichTextBlock() { HorizontalTextAlignment = TextAlignment.Center };
                rtbfinper.Blocks.Add(nomeTot5per);
                butxper.Child = rtbfinper;
                gridTotali.Children.Add(butxper);
                Grid.SetColumn(butxper, 0);
                Grid.SetRow(butxper, 0);
                //aggiungo la cella del peso
                Border butxper1 = new Border
                {
                    BorderBrush = colorebold,
                    BorderThickness = new Thickness(1.0, 1.0, 1.0, 1.0),
                };
                Paragraph nomeTot5per1 = new Paragraph();
                nomeTot5per1.Inlines.Add(new Run { Text = "Peso:\r", FontSize = 8, FontWeight = FontWeights.Normal });
                // PesoNetto is printed with the default "{0}" format, so no unit or fixed decimal
                // count is added.
                nomeTot5per1.Inlines.Add(new Run { Text = string.Format("{0}", doc.DatiSpedizione.PesoNetto ), FontSize = 16, FontWeight = FontWeights.Bold });
                RichTextBlock rtbfinper1 = new RichTextBlock() { HorizontalTextAlignment = TextAlignment.Center };
                rtbfinper1.Blocks.Add(nomeTot5per1);
                butxper1.Child = rtbfinper1;
                gridTotali.Children.Add(butxper1);
                Grid.SetColumn(butxper1, 1);
                Grid.SetRow(butxper1, 0);
                //aggiungo la cella con il totale documento
                Border buttot5per = new Border
                {
                    BorderBrush = colorebold,
                    BorderThickness = new Thickness(1.0, 1.0, 1.0, 1.0),
                };
                Paragraph nomeTot5per2 = new Paragraph();
                nomeTot5per2.Inlines.Add(new Run { Text = "Totale:\r", FontSize = 8, FontWeight = FontWeights.Normal });
                // The "c" format uses the current culture's currency symbol and decimals. The same
                // total is printed again in row 2.
                nomeTot5per2.Inlines.Add(new Run { Text = string.Format("{0:c}", doc.Totale), FontSize = 16, FontWeight = FontWeights.Bold });
                RichTextBlock rtbfin5per = new RichTextBlock() { HorizontalTextAlignment = TextAlignment.Center };
                rtbfin5per.Blocks.Add(nomeTot5per2);
                buttot5per.Child = rtbfin5per;
                gridTotali.Children.Add(buttot5per);
                Grid.SetColumn(buttot5per, 2);
                Grid.SetRow(buttot5per, 0);

                gridTotali.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) }); //linea di separazione dal cliente
                // The separator is only a 2 px bottom edge with 30 px of margin above and below,
                // so it adds 60 px of vertical space besides the line itself.
                Border firmarow = new Border()
                {
                    BorderBrush = colorebold,
                    BorderThickness = new Thickness(0.0, 0.0, 0.0, 2),
                    Margin = new Thickness(0.0, 30.0, 0.0, 30.0),
                };
                gridTotali.Children.Add(firmarow);
                Grid.SetColumn(firmarow, 0);
                Grid.SetRow(firmarow, 1);
                // Spanning all three columns makes the rule run the full width of the block.
                Grid.SetColumnSpan(firmarow, 3);
                

                gridTotali.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) }); //visualizzo il cliente
                Border butxper3 = new Border
                {
                    BorderBrush = colorebold,
                    BorderThickness = new Thickness(1.0, 1.0, 1.0, 1.0),
                };
                Paragraph nomeTot5per3 = new Paragraph();
                nomeTot5per3.Inlines.Add(new Run { Text = "Cliente:\r", FontSize = 8, FontWeight = FontWeights.Normal });
                // This reads the Text member of doc.Cliente rather than formatting the object
                // itself.
                nomeTot5per3.Inlines.Add(new Run { Text = string.Format("{0}", doc.Cliente.Text), FontSize = 16, FontWeight = FontWeights.Bold });
                RichTextBlock rtbfinper3 = new RichTextBlock() { HorizontalTextAlignment = TextAlignment.Center};
                rtbfinper3.Blocks.Add(nomeTot5per3);
                butxper3.Child = rtbfinper3;
                gridTotali.Children.Add(butxper3);
                Grid.SetColumn(butxper3, 0);
                Grid.SetRow(butxper3, 2);
                //aggiungo la cella della data
                Border butxper4 = new Border
                {
                    BorderBrush = colorebold,
                    BorderThickness = new Thickness(1.0, 1.0, 1.0, 1.0),
                };
                Paragraph nomeTot5per4 = new Paragraph();
                nomeTot5per4.Inlines.Add(new Run { Text = "Data:\r", FontSize = 8, FontWeight = FontWeights.Normal });
                // The "d" format applies the current culture's short date pattern.
                nomeTot5per4.Inlines.Add(new Run { Text = string.Format("{0:d}", doc.Data), FontSize = 16, FontWeight = FontWeights.Bold });
                RichTextBlock rtbfinper4 = new RichTextBlock() { HorizontalTextAlignment = TextAlignment.Center };
                rtbfinper4.Blocks.Add(nomeTot5per4);
                butxper4.Child = rtbfinper4;
                gridTotali.Children.Add(butxper4);
                Grid.SetColumn(butxper4, 1);
                Grid.SetRow(butxper4, 2);
                //aggiungo la cella con il totale documento
                Border buttot5per5 = new Border
                {
                    BorderBrush = colorebold,
                    BorderThickness = new Thickness(1.0, 1.0, 1.0, 1.0),
                };
                Paragraph nomeTot5per6 = new Paragraph();
                nomeTot5per6.Inlines.Add(new Run { Text = "Totale:\r", FontSize = 8, FontWeight = FontWeights.Normal });
                nomeTot5per6.Inlines.Add(new Run { Text = string.Format("{0:c}", doc.Totale), FontSize = 16, FontWeight = FontWeights.Bold });
                RichTextBlock rtbfin5per6 = new RichTextBlock() { HorizontalTextAlignment = TextAlignment.Center };
                rtbfin5per6.Blocks.Add(nomeTot5per6);
                buttot5per5.Child = rtbfin5per6;
                gridTotali.Children.Add(buttot5per5);
                Grid.SetColumn(buttot5per5, 2);
                Grid.SetRow(buttot5per5, 2);

            }
            else
            {
                // Star weights 2:2:1 split the width into fifths. On 500 px the columns are 200,
                // 200 and 100 px, and the last one is where the totals grid always goes.
                gridTotali.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                gridTotali.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                gridTotali.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                // rowindex tracks the next free row. It ends at 0 when there is neither a deposit
                // nor a discount, and at 2 when either is present. The final totals row is placed
                // at that index.
                int rowindex = 0;
                // Either value being positive is enough to add the extra rows. Zero or negative
                // values on both skip them entirely.
                if (doc.Acconto > 0 || doc.Sconto > 0)
                {
                    // Row 0 becomes a 1 px filled bar across all three columns, separating the
                    // rows above from the discount and deposit line.
                    gridTotali.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) }); //linea di separazione dal grid di tutti i totali
                    Border ptt10 = new Border();
                    ptt10.Background = colorebold;
                    ptt10.Height = 1;
                    gridTotali.Children.Add(ptt10);
                    Grid.SetColumn(ptt10, 0);
                    Grid.SetRow(ptt10, rowindex);
                    Grid.SetColumnSpan(ptt10, 3);
                    rowindex++;
                    gridTotali.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });//seconda riga per visualizzare sconti o acconto
                    Paragraph nomeTot3 = new Paragraph();
                    // The discount cell is written whenever this block runs, even if only Acconto
                    // is positive. With Acconto 50 and Sconto 0 it prints "0%".
                    nomeTot3.Inlines.Add(new Run { Text = "sconto:\r", FontSize = 8, FontWeight = FontWeights.Normal });
                    // Sconto is shown with a literal percent sign after the raw value, not with
                    // the "p" format, so 10 prints as "10%".
                    nomeTot3.Inlines.Add(new Run { Text = string.Format("{0}%", doc.Sconto), FontSize = 10, FontWeight = FontWeights.Bold });
                    RichTextBlock rtbfin4 = new RichTextBlock() { HorizontalTextAlignment = TextAlignment.Left };
                    rtbfin4.Blocks.Add(nomeTot3);
                    gridTotali.Children.Add(rtbfin4);
                    Grid.SetColumn(rtbfin4, 0);
                    Grid.SetRow(rtbfin4, rowindex);
                    // The deposit goes beside the discount in column 1 of the same row, and only
                    // when it is positive.
                    if (doc.Acconto > 0)
                    {
                        // The variables are reused for a second, separate paragraph and
                        // RichTextBlock. The first block is already in the grid, so it is not
                        // affected.
                        nomeTot3 = new Paragraph();
                        nomeTot3.Inlines.Add(new Run { Text = "acconto: ", FontSize = 8, FontWeight = FontWeights.Normal });
                        nomeTot3.Inlines.Add(new Run { Text = string.Format("{0:c}", doc.Acconto), FontSize = 10, FontWeight = FontWeights.Bold });
                        rtbfin4 = new RichTextBlock() { HorizontalTextAlignment = TextAlignment.Left };
                        rtbfin4.Blocks.Add(nomeTot3);
                        gridTotali.Children.Add(rtbfin4);
                        Grid.SetColumn(rtbfin4, 1);
                        Grid.SetRow(rtbfin4, rowindex);
                    }
                    // This increments only after both cells are placed, so the deposit shares the
                    // discount's row.
                    rowindex++;
                }
                // This row is added after any optional rows, so its index always equals rowindex
                // when the children below are placed in it.
                gridTotali.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) }); //terza riga con visualizzazione di tutti i totali
                //aggiungo la finestra con il totale
                Grid totali = GetTot(doc, colorebold, sfondo);
                // Fattura is tested before IsServizio, so an invoice with IsServizio set still
                // gets the detailed VAT grid.
                if (doc.Causale == Models.Documenti.CausaleDocumentoUscita.Fattura) //aggiungo i totali in base alla tipologia di causale del documento
                {
                    Grid grIVads = GetIVADettaglio(doc, colorebold, sfondo);
                    gridTotali.Children.Add(grIVads);
                    Grid.SetColumn(grIVads, 0);
                    Grid.SetRow(grIVads, rowindex);
                    // Spanning two columns gives the detailed VAT grid four fifths of the width.
                    Grid.SetColumnSpan(grIVads,2);
                    gridTotali.Children.Add(totali);
                    Grid.SetColumn(totali, 2);
                    Grid.SetRow(totali, rowindex);
                }
                else if (doc.IsServizio)
                {
                    Grid grIVa = GetIVA(doc, colorebold, sfondo);
                    gridTotali.Children.Add(grIVa);
                    Grid.SetColumn(grIVa, 0);
                    Grid.SetRow(grIVa, rowindex);
                    // Service documents get the plain VAT grid across the first two columns and no
                    // packaging grid.
                    Grid.SetColumnSpan(grIVa, 2);
                    gridTotali.Children.Add(totali);
                    Grid.SetColumn(totali, 2);
                    Grid.SetRow(totali, rowindex);
                }
                else
                {
                    //aggiungo la griglia degli imballi e quella della ripartizione di IVA a sinistra per i documenti che non sono servizi
                    Grid grIva = GetImballi(doc, colorebold, sfondo);
                    // Here the packaging grid takes column 0 and the VAT grid column 1, each with
                    // two fifths of the width, instead of one grid spanning both.
                    Grid grIvaD = GetIVA(doc, colorebold, sfondo);
                    gridTotali.Children.Add(grIva);
                    Grid.SetColumn(grIva, 0);
                    Grid.SetRow(grIva, rowindex);
                    gridTotali.Children.Add(grIvaD);
                    Grid.SetColumn(grIvaD, 1);
                    Grid.SetRow(grIvaD, rowindex);
                    gridTotali.Children.Add(totali);
                    Grid.SetColumn(totali, 2);
                    Grid.SetRow(totali, rowindex);
                }
            }
            
            // In both layouts every child gets its row and column attached properties before the
            // Grid is returned.
            return gridTotali;
        }
    }
}
