/*
 * Builds the XAML visual trees for the VAT section of a printed page. GetDocIVA turns one
 * GruppoIVA into a five-column table of its RiepilogoIVA summaries, plus an optional
 * accessory-costs line. GetDocsTotali sums the accounting totals of a list of ItemGruppo into a
 * stack of bordered boxes. It then puts the grid returned by GetDocsIVA beside that stack in a
 * two-column outer grid split 3:1. Both methods are static and build fresh controls on each call,
 * and amounts use the "c" currency format, which follows the current culture.
 */
using BrivoTia.ControlliAggiuntivi;
using BrivoTia.Resources.Strings;
using BrivoTia.Util;
using System.Collections.Generic;
using System.Linq;
using Windows.UI;
using Windows.UI.Text;
using Windows.UI.Text.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;

// Il modello di elemento per la pagina vuota è documentato all'indirizzo https://go.microsoft.com/fwlink/?LinkId=234238

namespace BrivoTia.UWP.Print
{
    /// <summary>
    /// Pagina vuota che può essere usata autonomamente oppure per l'esplorazione all'interno di un frame.
    /// </summary>


    public sealed partial class PageToPrint : Page
    {

        /// <summary>
        /// Returns a grid whose row 0 is defined but gets no child here. Each summary in docs gets
        /// its own Auto row, starting at row 1, holding code, rate, taxable amount, VAT and their
        /// sum. colorebold only sets the grid's BorderBrush.
        /// </summary>
        public static Grid GetDocIVA(GruppoIVA docs, SolidColorBrush colorebold, SolidColorBrush sfondo)
        {

            Grid gg = new Grid() { BorderBrush = colorebold };
            // Five equal star columns, one per field of a summary row.
            gg.ColumnDefinitions.Add(new ColumnDefinition() { Width = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Star) });
            gg.ColumnDefinitions.Add(new ColumnDefinition() { Width = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Star) });
            gg.ColumnDefinitions.Add(new ColumnDefinition() { Width = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Star) });
            gg.ColumnDefinitions.Add(new ColumnDefinition() { Width = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Star) });
            gg.ColumnDefinitions.Add(new ColumnDefinition() { Width = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Star) });

            gg.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });

            double fontsize = 10;
            // Data rows start at 1 because row 0 is the Auto row added above. After the loop riga
            // equals the number of summaries plus one: 3 summaries fill rows 1 to 3 and leave riga
            // at 4.
            int riga = 1;
            // The group is enumerated once into a list of RiepilogoIVA; an empty group yields no
            // data rows.
            var riepiloghi = docs.ToList();
            foreach (RiepilogoIVA riep in riepiloghi)
            {

                // Each summary adds its row definition before its cells are placed, keeping the
                // row count in step with riga.
                gg.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
                TextBlock codice = new TextBlock() { FontSize = fontsize, Text = riep.Codice, HorizontalTextAlignment = TextAlignment.Center, Padding = new Windows.UI.Xaml.Thickness(5,3,5,3) };
                gg.Children.Add(codice);
                Grid.SetColumn(codice, 0);
                Grid.SetRow(codice, riga);

                // The rate uses plain "{0}" formatting, so it gets no percent sign and no currency
                // symbol.
                TextBlock percentuale = new TextBlock() { FontSize = fontsize, Text = string.Format("{0}",riep.Percentuale), HorizontalTextAlignment = TextAlignment.Right, Padding = new Windows.UI.Xaml.Thickness(5, 3, 5, 3) };
                // codice is reused as the handle for each new cell. Earlier blocks keep the column
                // and row already set on them, because reassigning the variable does not change
                // the element.
                codice = percentuale;
                gg.Children.Add(codice);
                Grid.SetColumn(codice, 1);
                Grid.SetRow(codice, riga);

                TextBlock imponibile = new TextBlock() { FontSize = fontsize, Text = string.Format("{0:c}", riep.Imponibile), HorizontalTextAlignment = TextAlignment.Right, Padding = new Windows.UI.Xaml.Thickness(5, 3, 5, 3) };
                codice = imponibile;
                gg.Children.Add(codice);
                Grid.SetColumn(codice, 2);
                Grid.SetRow(codice, riga);

                TextBlock iva = new TextBlock() { FontSize = fontsize, Text = string.Format("{0:c}", (riep.IVA)), HorizontalTextAlignment = TextAlignment.Right, Padding = new Windows.UI.Xaml.Thickness(5, 3, 5, 3) };
                codice = iva;
                gg.Children.Add(codice);
                Grid.SetColumn(codice, 3);
                Grid.SetRow(codice, riga);

                // The row total is computed here rather than read from the summary: Imponibile 100
                // and IVA 22 give 122, shown as currency.
                TextBlock tot = new TextBlock() { FontSize = fontsize, Text = string.Format("{0:c}", (riep.IVA + riep.Imponibile)), HorizontalTextAlignment = TextAlignment.Right, Padding = new Windows.UI.Xaml.Thickness(5, 3, 5, 3) };
                codice = tot;
                gg.Children.Add(codice);
                Grid.SetColumn(codice, 4);
                // Post-increment: this cell goes on the current row, then riga moves on for the
                // next summary.
                Grid.SetRow(codice, riga++);//aumento sempre la riga
            }

            //se c'Ã¨ un costo accessori
            if (docs.Accessori > 0)
            {
                // The counter is advanced once more before this line while one more row definition
                // is added. With 3 summaries, riga goes from 4 to 5.
                riga++;//aumento anche prima per lo spazio
                gg.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
                TextBlock accessori = new TextBlock() { FontSize = fontsize, Text = "Costi Accessori: ", HorizontalTextAlignment = TextAlignment.Center, Padding = new Windows.UI.Xaml.Thickness(5, 3, 5, 3) };
                gg.Children.Add(accessori);
                Grid.SetColumn(accessori, 2);
                Grid.SetRow(accessori, riga);
                // The label spans columns 2 and 3, under the taxable and VAT columns. Its amount
                // sits in column 4, below the per-row totals.
                Grid.SetColumnSpan(accessori, 2);


                TextBlock acc = new TextBlock() { FontSize = fontsize, Text = docs.Accessori.ToString("c"), HorizontalTextAlignment = TextAlignment.Right, Padding = new Windows.UI.Xaml.Thickness(5, 3, 5, 3) };
                gg.Children.Add(acc);
                Grid.SetColumn(acc, 4);
                Grid.SetRow(acc, riga);
            }


            return gg;

        }


        /// <summary>
        /// Aggregates the GruppoIVA of every ItemGruppo and returns an outer grid. The GetDocsIVA
        /// table goes in the wide left column and a stack of total boxes in the narrow right one.
        /// </summary>
        internal static Grid GetDocsTotali(List<ItemGruppo> docs, SolidColorBrush colorebold, SolidColorBrush sfondo)
        {
            Grid g = new Grid() ;
            // Column widths 3* and 1* give the detail table three quarters of the width and the
            // totals one quarter.
            g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new Windows.UI.Xaml.GridLength(3, Windows.UI.Xaml.GridUnitType.Star) });
            g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Star) });

            double fontsize = 14;
            int riga = 0;

            g.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });

            // The detail table is built first but is added to g only at the end, after the
            // right-hand stack is complete.
            Grid docsIVA = GetDocsIVA(docs, colorebold, sfondo);
           ///calcoliamo i totali
            var impontile = docs.Sum(c => c.GruppoIVA.ImponibileContabile);
            // LINQ Sum over an empty list gives zero, so with no items every box still shows a
            // zero amount and the accessory box is skipped.
            var cauzioni = docs.Sum(c => c.GruppoIVA.CauzioneContabile);
            var iva = docs.Sum(c => c.GruppoIVA.IVAContabile);
            var accessori = docs.Sum(c => c.GruppoIVA.Accessori);
            var totalecomplessivo = docs.Sum(c => c.GruppoIVA.TotaleContabile);
            // gg is the right-hand stack. Each box gets its own Auto row: the first is defined
            // here and each later one just before its box.
            Grid gg = new Grid();
            gg.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });

            Border b = new Border() {  BorderBrush = colorebold , BorderThickness= new Windows.UI.Xaml.Thickness(1, 1, 1, 1)
            };
            Paragraph paragraph = new Paragraph();


            // Each box holds one right-aligned paragraph. It has a label four points smaller than
            // the amount (10 against 14) that ends in a carriage return, followed by the bold
            // currency amount.
            paragraph.Inlines.Add(new Run() { FontSize = fontsize-4, Text = "imponibile:\r", FontWeight = FontWeights.Normal });
            paragraph.Inlines.Add(new Run() { FontSize = fontsize, Text = string.Format("{0:c}", impontile), FontWeight = FontWeights.Bold });


            RichTextBlock rt = new RichTextBlock() { HorizontalTextAlignment=TextAlignment.Right};

            rt.Blocks.Add(paragraph);



            b.Child = rt;
            gg.Children.Add(b);
            Grid.SetColumn(b, 0);
            // Post-increment places this box in row 0 and points riga at the row the next box will
            // use.
            Grid.SetRow(b, riga++);

            //////////////////////////////////////// 2222

            gg.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });

              // b, paragraph and rt are reassigned for each box; elements already added keep their
              // own content.
              b = new Border()
            {
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 1, 1)
            };
             paragraph = new Paragraph();


            paragraph.Inlines.Add(new Run() { FontSize = fontsize - 4, Text = "totale IVA:\r", FontWeight = FontWeights.Normal });
            paragraph.Inlines.Add(new Run() { FontSize = fontsize, Text = string.Format("{0:c}", iva), FontWeight = FontWeights.Bold });


             rt = new RichTextBlock() { HorizontalTextAlignment = TextAlignment.Right };

            rt.Blocks.Add(paragraph);



            b.Child = rt;
            gg.Children.Add(b);
            Grid.SetColumn(b, 0);
            Grid.SetRow(b, riga++);
            ///////////////////////////////// 3333

            gg.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });

               b = new Border()
            {
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 1, 1)
            };
             paragraph = new Paragraph();


            paragraph.Inlines.Add(new Run() { FontSize = fontsize - 4, Text = "cauzioni (IVA Es. Art. 15):\r", FontWeight = FontWeights.Normal });
            paragraph.Inlines.Add(new Run() { FontSize = fontsize, Text = string.Format("{0:c}", cauzioni), FontWeight = FontWeights.Bold });


             rt = new RichTextBlock() { HorizontalTextAlignment = TextAlignment.Right };

            rt.Blocks.Add(paragraph);



            b.Child = rt;
            gg.Children.Add(b);
            Grid.SetColumn(b, 0);
            Grid.SetRow(b, riga++);
            ///////////////////////////////////////// 4444

            if (accessori > 0)
            {

            // This box and its row exist only when the summed accessory costs are positive. riga
            // therefore ends at 5 with the box and at 4 without it.
            gg.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });

                b = new Border()
                {
                    BorderBrush = colorebold,
                    BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 1, 1)
                };
                paragraph = new Paragraph();


                paragraph.Inlines.Add(new Run() { FontSize = fontsize - 4, Text = "costi accessori\r", FontWeight = FontWeights.Normal });
                paragraph.Inlines.Add(new Run() { FontSize = fontsize, Text = string.Format("{0:c}", accessori), FontWeight = FontWeights.Bold });


                rt = new RichTextBlock() { HorizontalTextAlignment = TextAlignment.Right };

                rt.Blocks.Add(paragraph);



                b.Child = rt;
                gg.Children.Add(b);
                Grid.SetColumn(b, 0);
                Grid.SetRow(b, riga++);

            }



            ///////////////////////////////////////////// 5555
            gg.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });

               // The document-total box is the only one given the sfondo background, which sets it
               // apart from the boxes above.
               b = new Border()
            {
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 1, 1),
                Background=sfondo
            };
             paragraph = new Paragraph();


            paragraph.Inlines.Add(new Run() {  FontSize = fontsize -4, Text = "totale documento:\r", FontWeight=FontWeights.Normal });
            paragraph.Inlines.Add(new Run() { FontSize = fontsize, Text = string.Format("{0:c}",totalecomplessivo), FontWeight = FontWeights.Bold });


             rt = new RichTextBlock() {  HorizontalTextAlignment=TextAlignment.Right };

            rt.Blocks.Add(paragraph);



            b.Child = rt;
            gg.Children.Add(b);
            Grid.SetColumn(b, 0);
            Grid.SetRow(b, riga++);

            ///////////////////////////////////// fine

            g.Children.Add(docsIVA);
            // The detail table and the totals stack get the same row index in g, side by side in
            // columns 0 and 1.
            Grid.SetColumn(docsIVA, 0);
            Grid.SetRow(docsIVA, riga);

            g.Children.Add(gg);
            Grid.SetColumn(gg, 1);
            Grid.SetRow(gg, riga);


            return g;
        }
    }
}
