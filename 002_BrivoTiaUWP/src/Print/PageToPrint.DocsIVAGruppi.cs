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
        /// Builds a four-column VAT summary grid: code, taxable amount, rate and tax. Row 0 is the
        /// header, then one row per distinct code, then a separator line and a totals row. Amounts
        /// are formatted as currency using the current culture.
        /// </summary>
        public static Grid GetDocsIVA(List<ItemGruppo> docs, SolidColorBrush colorebold, SolidColorBrush sfondo)
        {
            Grid vg = new Grid()
            {
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 1, 1, 1),
            };
            // Four equal star-width columns split the available width evenly.
            vg.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            vg.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            vg.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            vg.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            vg.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            double VarFontSize = Convert.ToDouble(14);
            var itbl = new TextBlock()
            {
                FontSize = VarFontSize,
                Text = "Cod. IVA",
                HorizontalTextAlignment = TextAlignment.Left,
               
            };
            // Header cells are wrapped in Borders so they can carry the background brush and a
            // bottom rule. Detail cells are plain TextBlocks with padding.
            var itb2 = new Border()
            {
                Child = itbl,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(0, 0, 0, 1)
            };
            vg.Children.Add(itb2);
            Grid.SetColumn(itb2, 0);
            Grid.SetRow(itb2, 0);
            var itbl1 = new TextBlock()
            {
                FontSize = VarFontSize,
                Text = "Imponibile",
                HorizontalTextAlignment = TextAlignment.Left,
               
            };
            var itb3 = new Border()
            {
                Child = itbl1,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(0, 0, 0, 1)
            };
            vg.Children.Add(itb3);
            Grid.SetColumn(itb3, 1);
            Grid.SetRow(itb3, 0);
            var itbl2 = new TextBlock()
            {
                FontSize = VarFontSize,
                Text = "% IVA",
                HorizontalTextAlignment = TextAlignment.Left,
                
            };
            var itb4 = new Border()
            {
                Child = itbl2,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(0, 0, 0, 1)
            };
            vg.Children.Add(itb4);
            Grid.SetColumn(itb4, 2);
            Grid.SetRow(itb4, 0);
            var itbl3 = new TextBlock()
            {
                FontSize = VarFontSize,
                Text = "Imposta",
                HorizontalTextAlignment = TextAlignment.Left,
              
            };
            var itb5 = new Border()
            {
                Child = itbl3,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(0, 0, 0, 1)
            };
            vg.Children.Add(itb5);
            Grid.SetColumn(itb5, 3);
            Grid.SetRow(itb5, 0);
            // Row 0 holds the header, so detail rows start at 1. i always points to the next free
            // row index.
            int i = 1;
            List<RiepilogoIVA> riepiloghiva = new List<RiepilogoIVA>();
            //Riepilogo di iva
            foreach (ItemGruppo doc in docs)
            {
                foreach (RiepilogoIVA riep in doc.GruppoIVA)
                {
                    // Rows are merged by VAT code, so each code gets one output row, in the order
                    // it first appears across the documents. On a match only Imponibile and IVA
                    // are added up. The first occurrence's Percentuale is kept, so a later entry
                    // with the same code but a different rate leaves the rate unchanged.
                    RiepilogoIVA esiste = riepiloghiva.FirstOrDefault(o => o.Codice == riep.Codice);
                    if (esiste == null)
                    {
                        // A new RiepilogoIVA is built instead of storing riep itself, so the
                        // additions below and the ES15 overwrite change only this summary and
                        // leave the documents' GruppoIVA entries as they were.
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
                        esiste.Imponibile += riep.Imponibile;
                        esiste.IVA += riep.IVA;
                    }
                }
            }
            foreach (RiepilogoIVA riep in riepiloghiva)
            {
                // The deposit code ES15 does not keep the summed taxable amount. It is replaced by
                // the sum of CauzioneContabile over every document. This happens before the totals
                // row is built, so the overall taxable amount includes the replaced value, not the
                // merged one.
                if(riep.Codice == "ES15")
                    riep.Imponibile = docs.Sum(o => o.GruppoIVA.CauzioneContabile);
                vg.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                var itblx = new TextBlock()
                {
                    FontSize = VarFontSize,
                    Text = riep.Codice,
                    HorizontalTextAlignment = TextAlignment.Left,
                    Padding = new Thickness(5, 3, 5, 3),
                   
                };
                vg.Children.Add(itblx);
                Grid.SetColumn(itblx, 0);
                Grid.SetRow(itblx, i);
                var itbl1x = new TextBlock()
                {
                    FontSize = VarFontSize,
                    Text = $"{riep.Imponibile:c}",
                    HorizontalTextAlignment = TextAlignment.Right,
                    Padding = new Thickness(5, 3, 5, 3),
                   
                };
                vg.Children.Add(itbl1x);
                Grid.SetColumn(itbl1x, 1);
                Grid.SetRow(itbl1x, i);
                var itbl2x = new TextBlock()
                {
                    FontSize = VarFontSize,
                    Text = $"{riep.Percentuale}",
                    HorizontalTextAlignment = TextAlignment.Right,
                    Padding = new Thickness(5, 3, 5, 3),
                 
                };
                vg.Children.Add(itbl2x);
                Grid.SetColumn(itbl2x, 2);
                Grid.SetRow(itbl2x, i);
                var itbl3x = new TextBlock()
                {
                    FontSize = VarFontSize,
                    Text = $"{riep.IVA:c}",
                    HorizontalTextAlignment = TextAlignment.Right,
                    Padding = new Thickness(5, 3, 5, 3),
                    
                };
                vg.Children.Add(itbl3x);
                Grid.SetColumn(itbl3x, 3);
                // The post-increment moves i forward only after the last cell of the row is
                // placed, so all four cells share the same row.
                Grid.SetRow(itbl3x, i++);
            }
            // Separator row: a 1-pixel bar, sized by MinHeight and MaxHeight, spanning all four
            // columns with side margins.
            vg.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            var itbl3xyb1aa = new Border()
            {
                Background = colorebold,
                MinHeight = 1,
                MaxHeight = 1,
                Margin = new Thickness(10, 0, 10, 0),
            };
            vg.Children.Add(itbl3xyb1aa);
            Grid.SetColumn(itbl3xyb1aa, 0);
            Grid.SetRow(itbl3xyb1aa, i++);
            Grid.SetColumnSpan(itbl3xyb1aa, 4);
            vg.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            var itaal = new TextBlock()
            {
                FontSize = VarFontSize,
                Text = "Totale imposte",
                HorizontalTextAlignment = TextAlignment.Left,
                
            };
            vg.Children.Add(itaal);
            Grid.SetColumn(itaal, 0);
            Grid.SetRow(itaal, i);
            var itaal1 = new TextBlock()
            {
                FontSize = VarFontSize,
                Text = $" ",
                HorizontalTextAlignment = TextAlignment.Left,
               
            };
            vg.Children.Add(itaal1);
            Grid.SetColumn(itaal1, 0);
            Grid.SetRow(itaal1, i);
            var itaax = new TextBlock()
            {
                FontSize = VarFontSize,
                Text = $"{riepiloghiva.Sum(o=>o.Imponibile):c}",
                HorizontalTextAlignment = TextAlignment.Right,
                
            };
            vg.Children.Add(itaax);
            Grid.SetColumn(itaax, 1);
            Grid.SetRow(itaax, i);
            var itaax1 = new TextBlock()
            {
                FontSize = VarFontSize,
                Text = $" ",
                HorizontalTextAlignment = TextAlignment.Right,
               
            };
            vg.Children.Add(itaax1);
            Grid.SetColumn(itaax1, 2);
            Grid.SetRow(itaax1, i);
            var itaaxx = new TextBlock()
            {
                FontSize = VarFontSize,
                Text = $"{riepiloghiva.Sum(o => o.IVA):c}",
                HorizontalTextAlignment = TextAlignment.Right,
               
            };
            vg.Children.Add(itaaxx);
            Grid.SetColumn(itaaxx, 3);
            Grid.SetRow(itaaxx, i);
            // This last row is star-sized, so any extra height given to the grid goes here and the
            // rows above stay at their natural height.
            vg.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            var itaal1xx = new TextBlock()
            {
                FontSize = VarFontSize,
                Text = $" ",
                HorizontalTextAlignment = TextAlignment.Right,
                
            };
            vg.Children.Add(itaal1xx);
            Grid.SetColumn(itaal1xx, 0);
            Grid.SetRow(itaal1xx, i);
            return vg;
        }
        #endregion
    }
}
