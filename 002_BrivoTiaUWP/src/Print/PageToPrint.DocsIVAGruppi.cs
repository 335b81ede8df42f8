/*
 * Builds a bordered four-column grid that summarises the coded amounts of a set of items, headed
 * "Cod. IVA", "Imponibile", "% IVA" and "Imposta". It first merges every item's GruppoIVA entries
 * into one row per distinct Codice, summing Imponibile and IVA. For the code "ES15", the merged
 * Imponibile is then replaced by the sum of the items' CauzioneContabile. It ends with a
 * full-width rule and a totals row, all added to a single Grid whose children are placed by row
 * index.
 */
using BrivoTia.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;

namespace BrivoTia.UWP.Print
{
    public sealed partial class PageToPrint : Page
    {
        #region docs
        /// <summary>
        /// Takes the items to summarise, the brush used for the outer border, the header underlines
        /// and the separator, and the header background. If docs is empty, no data rows are made:
        /// the separator goes to row 1 and a totals row of zeros to row 2.
        /// </summary>
        public static Grid GetDocsIVA(List<ItemGruppo> docs, SolidColorBrush colorebold, SolidColorBrush sfondo)
        {
            Grid vg = new Grid()
            {
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 1, 1, 1),
            };
            // Four star columns of weight 1 share the width equally, so each column gets a quarter
            // of the grid whatever its content.
            vg.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            vg.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            vg.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            vg.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            // Row 0 holds the headers and sizes to their text.
            vg.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            double fontSize = 14;
            var codiceTitolo = new TextBlock()
            {
                FontSize = fontSize,
                Text = "Cod. IVA",
                HorizontalTextAlignment = TextAlignment.Left,
               
            };
            // Each header sits in a Border drawing only its bottom edge, so together the headers
            // form a filled band with a 1-pixel line under it.
            var codiceBordo = new Border()
            {
                Child = codiceTitolo,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(0, 0, 0, 1)
            };
            vg.Children.Add(codiceBordo);
            Grid.SetColumn(codiceBordo, 0);
            Grid.SetRow(codiceBordo, 0);
            var imponibileTitolo = new TextBlock()
            {
                FontSize = fontSize,
                Text = "Imponibile",
                HorizontalTextAlignment = TextAlignment.Left,
               
            };
            var imponibileBordo = new Border()
            {
                Child = imponibileTitolo,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(0, 0, 0, 1)
            };
            vg.Children.Add(imponibileBordo);
            Grid.SetColumn(imponibileBordo, 1);
            Grid.SetRow(imponibileBordo, 0);
            var percentualeTitolo = new TextBlock()
            {
                FontSize = fontSize,
                Text = "% IVA",
                HorizontalTextAlignment = TextAlignment.Left,
                
            };
            var percentualeBordo = new Border()
            {
                Child = percentualeTitolo,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(0, 0, 0, 1)
            };
            vg.Children.Add(percentualeBordo);
            Grid.SetColumn(percentualeBordo, 2);
            Grid.SetRow(percentualeBordo, 0);
            var impostaTitolo = new TextBlock()
            {
                FontSize = fontSize,
                Text = "Imposta",
                HorizontalTextAlignment = TextAlignment.Left,
              
            };
            var impostaBordo = new Border()
            {
                Child = impostaTitolo,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(0, 0, 0, 1)
            };
            vg.Children.Add(impostaBordo);
            Grid.SetColumn(impostaBordo, 3);
            Grid.SetRow(impostaBordo, 0);
            // i is the next free row index, starting after the header row. It is shared by the
            // data rows, the separator and the totals.
            int i = 1;
            // Holds one merged entry per distinct Codice, in the order each code is first met
            // across all items.
            List<RiepilogoIVA> riepiloghiva = new List<RiepilogoIVA>();
            //Riepilogo di iva
            foreach (ItemGruppo doc in docs)
            {
                foreach (RiepilogoIVA riep in doc.GruppoIVA)
                {
                    // A linear search by Codice, so merging costs grows with the number of
                    // distinct codes. The first entry seen for a code keeps its Percentuale. Later
                    // entries with the same code add only their amounts, even if their Percentuale
                    // differs.
                    RiepilogoIVA esiste = riepiloghiva.FirstOrDefault(o => o.Codice == riep.Codice);
                    if (esiste == null)
                    {
                        // A new object is stored rather than riep itself, so the running sums
                        // below change only this copy and leave the items' own GruppoIVA entries
                        // untouched.
                        riepiloghiva.Add(new RiepilogoIVA()
                        {
                            IVA = riep.IVA,
                            Imponibile = riep.Imponibile,
                            Codice = riep.Codice,
                            Percentuale = riep.Percentuale
                        });
                    }
                    else
                    {
                        // Example: entries for one code with 100 and 22, then 50 and 11, merge
                        // into Imponibile 150 and IVA 33.
                        esiste.Imponibile += riep.Imponibile;
                        esiste.IVA += riep.IVA;
                    }
                }
            }
            foreach (RiepilogoIVA riep in riepiloghiva)
            {
                // For "ES15" the summed Imponibile is discarded and overwritten with the total
                // CauzioneContabile of all items, while IVA keeps its merged sum. This runs before
                // the totals row is built, so the grand Imponibile below includes the replaced
                // value.
                if(riep.Codice == "ES15")
                    riep.Imponibile = docs.Sum(o => o.GruppoIVA.CauzioneContabile);
                // Each merged code gets its own auto-height row, appended in step with i.
                vg.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                var codice = new TextBlock()
                {
                    FontSize = fontSize,
                    Text = riep.Codice,
                    HorizontalTextAlignment = TextAlignment.Left,
                    Padding = new Thickness(5, 3, 5, 3),
                   
                };
                vg.Children.Add(codice);
                Grid.SetColumn(codice, 0);
                Grid.SetRow(codice, i);
                // The ":c" format renders the amount as currency in the current culture,
                // right-aligned so figures line up.
                var imponibile = new TextBlock()
                {
                    FontSize = fontSize,
                    Text = $"{riep.Imponibile:c}",
                    HorizontalTextAlignment = TextAlignment.Right,
                    Padding = new Thickness(5, 3, 5, 3),
                   
                };
                vg.Children.Add(imponibile);
                Grid.SetColumn(imponibile, 1);
                Grid.SetRow(imponibile, i);
                // The percentage is printed with default formatting and no currency or percent
                // sign.
                var percentuale = new TextBlock()
                {
                    FontSize = fontSize,
                    Text = $"{riep.Percentuale}",
                    HorizontalTextAlignment = TextAlignment.Right,
                    Padding = new Thickness(5, 3, 5, 3),
                 
                };
                vg.Children.Add(percentuale);
                Grid.SetColumn(percentuale, 2);
                Grid.SetRow(percentuale, i);
                var imposta = new TextBlock()
                {
                    FontSize = fontSize,
                    Text = $"{riep.IVA:c}",
                    HorizontalTextAlignment = TextAlignment.Right,
                    Padding = new Thickness(5, 3, 5, 3),
                    
                };
                vg.Children.Add(imposta);
                Grid.SetColumn(imposta, 3);
                // Post-increment moves i to the next row only after the last cell of the current
                // row is placed.
                Grid.SetRow(imposta, i++);
            }
            vg.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            // A bar fixed at 1 pixel high, inset 10 on each side, drawn in the bold brush. It
            // spans all four columns below the data rows. The i++ on its row leaves i pointing at
            // the totals row.
            var separatore = new Border()
            {
                Background = colorebold,
                MinHeight = 1,
                MaxHeight = 1,
                Margin = new Thickness(10, 0, 10, 0),
            };
            vg.Children.Add(separatore);
            Grid.SetColumn(separatore, 0);
            Grid.SetRow(separatore, i++);
            Grid.SetColumnSpan(separatore, 4);
            vg.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            var totaleTitolo = new TextBlock()
            {
                FontSize = fontSize,
                Text = "Totale imposte",
                HorizontalTextAlignment = TextAlignment.Left,
                
            };
            vg.Children.Add(totaleTitolo);
            Grid.SetColumn(totaleTitolo, 0);
            Grid.SetRow(totaleTitolo, i);
            var spazioTitolo = new TextBlock()
            {
                FontSize = fontSize,
                Text = $" ",
                HorizontalTextAlignment = TextAlignment.Left,
               
            };
            vg.Children.Add(spazioTitolo);
            Grid.SetColumn(spazioTitolo, 0);
            Grid.SetRow(spazioTitolo, i);
            var totaleImponibile = new TextBlock()
            {
                FontSize = fontSize,
                Text = $"{riepiloghiva.Sum(o=>o.Imponibile):c}",
                HorizontalTextAlignment = TextAlignment.Right,
                
            };
            vg.Children.Add(totaleImponibile);
            Grid.SetColumn(totaleImponibile, 1);
            Grid.SetRow(totaleImponibile, i);
            var spazioPercentuale = new TextBlock()
            {
                FontSize = fontSize,
                Text = $" ",
                HorizontalTextAlignment = TextAlignment.Right,
               
            };
            vg.Children.Add(spazioPercentuale);
            Grid.SetColumn(spazioPercentuale, 2);
            Grid.SetRow(spazioPercentuale, i);
            var totaleImposta = new TextBlock()
            {
                FontSize = fontSize,
                Text = $"{riepiloghiva.Sum(o => o.IVA):c}",
                HorizontalTextAlignment = TextAlignment.Right,
               
            };
            vg.Children.Add(totaleImposta);
            Grid.SetColumn(totaleImposta, 3);
            Grid.SetRow(totaleImposta, i);
            // A final star-height row takes up any height left when the grid is stretched taller
            // than its content, keeping the summary rows at their natural height.
            vg.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            var spazioFinale = new TextBlock()
            {
                FontSize = fontSize,
                Text = $" ",
                HorizontalTextAlignment = TextAlignment.Right,
                
            };
            vg.Children.Add(spazioFinale);
            Grid.SetColumn(spazioFinale, 0);
            Grid.SetRow(spazioFinale, i);
            return vg;
        }
        #endregion
    }
}
