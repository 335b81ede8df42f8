/*
 * Builds the tables of a printable page listing outgoing documents: AddHeaderDocs sets up a grid's
 * columns and its header row, and AddDocsUscitaItem adds one row per DocumentoUscita below it. The
 * header must be added first, since it creates the columns and takes row 0, and each later call
 * appends its own row. Every cell is a TextBlock at font size 10 inside a Border that uses
 * colorebold for the border and sfondo for the background. The data rows fill columns 0 to 7 with
 * the same values that the complete header layout labels.
 */
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using BrivoTia.Models.Documenti;
using Windows.UI.Xaml;
using BrivoTia.Models.Tabelle;
using BrivoTia.Code;
using BrivoTia.UWP.Code;

namespace BrivoTia.UWP.Print
{
    public sealed partial class PageToPrint : Page
    {
        
/// <summary>
/// Adds the columns, then one Auto row with the header cells at row 0. With completa true there are
/// 8 columns whose star widths sum to 11.5, so the client/supplier column gets 4/11.5, about 35% of
/// the width. With completa false there are 9 columns summing to 12.5. Calling it again on the same
/// grid appends further columns and rows instead of replacing them.
/// </summary>
internal static void AddHeaderDocs(Grid gridpag, SolidColorBrush colorebold, SolidColorBrush sfondo, bool completa = true)
		{
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.5, GridUnitType.Star) });//Documento
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });//Numero
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });//Data
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(4, GridUnitType.Star) });//pers
            // Columns 4 to 6 hold either the amount columns or the VAT breakdown, so both layouts
            // have the same count up to this point.
            if (completa)
			{
                gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });//Imponibile
                gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });//Cauzione
                gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });//IVA
            }
            else
			{
                gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });//Cod.IVA
                gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });//%Iva
                gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });//Imponibile
            }

            // Column 7 is Totale in the complete layout and Imposta in the other, which then needs
            // a ninth column for Totale.
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });//Totale / Imposta
            if (!completa)
                gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });//Totale

            // Auto height lets the header row size itself to its text.
            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });


            var fs = 10.0;

            //Documento
            var t1 = new TextBlock() { FontSize = fs, Text = $"Documento" ,HorizontalTextAlignment=TextAlignment.Center};
            // Cells draw left, top and bottom edges but no right edge, so neighbouring cells share
            // one vertical line. Only the last cell of each layout closes the table on the right.
            var b = new Border() { Child = t1 ,Background=sfondo,BorderBrush=colorebold,BorderThickness=new Thickness(1,1,0,1)};
            gridpag.Children.Add(b);
            // Row and column are attached properties, so setting them after adding the child to
            // Children still places it.
            Grid.SetColumn(b, 0);
            Grid.SetRow(b, 0);
            //Numero
            var t2 = new TextBlock() { FontSize = fs, Text = $"Numero",HorizontalTextAlignment=TextAlignment.Center };
            var b2 = new Border() { Child = t2 ,Background=sfondo,BorderBrush=colorebold,BorderThickness=new Thickness(1,1,0,1)};
            gridpag.Children.Add(b2);
            Grid.SetColumn(b2, 1);
            Grid.SetRow(b2, 0);
            //Data
            var t3 = new TextBlock() { FontSize = fs, Text = $"Data",HorizontalTextAlignment=TextAlignment.Center };
            var b3 = new Border() { Child = t3 ,Background=sfondo,BorderBrush=colorebold,BorderThickness=new Thickness(1,1,0,1)};
            gridpag.Children.Add(b3);
            Grid.SetColumn(b3, 2);
            Grid.SetRow(b3, 0);
            //Fornitore
            var t7 = new TextBlock() { FontSize = fs, Text = $"Fornitore/Cliente", HorizontalTextAlignment=TextAlignment.Center};
            var b7 = new Border() { Child = t7 ,Background=sfondo,BorderBrush=colorebold,BorderThickness=new Thickness(1,1,0,1)};
            gridpag.Children.Add(b7);
            Grid.SetColumn(b7, 3);
            Grid.SetRow(b7, 0);

            // Complete layout: imponibile, cauzione, IVA and total go in columns 4 to 7.
            if (completa)
            {
                var t4 = new TextBlock() { FontSize = fs, Text = $"Imponibile", HorizontalTextAlignment=TextAlignment.Center};
                var b4 = new Border() { Child = t4,Background = sfondo, BorderBrush = colorebold,BorderThickness=new Thickness(1,1,0,1) };
                gridpag.Children.Add(b4);
                Grid.SetColumn(b4, 4);
                Grid.SetRow(b4, 0);

                var t4b = new TextBlock() { FontSize = fs, Text = $"Cauzione" ,HorizontalTextAlignment=TextAlignment.Center};

                var b4b = new Border() { Child = t4b,Background = sfondo,BorderBrush = colorebold,BorderThickness=new Thickness(1,1,0,1) }; 

                gridpag.Children.Add(b4b);
                Grid.SetColumn(b4b, 5);
                Grid.SetRow(b4b, 0);

                var t4c = new TextBlock() { FontSize = fs, Text = $"IVA", HorizontalTextAlignment=TextAlignment.Center, };
                var b4c = new Border() { Child = t4c,Background = sfondo, BorderBrush = colorebold,BorderThickness=new Thickness(1,1,0,1) }; 
                gridpag.Children.Add(b4c);
                Grid.SetColumn(b4c, 6);
                Grid.SetRow(b4c, 0);

                //Totale
                var t5 = new TextBlock() { FontSize = fs, Text = $"Totale", HorizontalTextAlignment=TextAlignment.Center };
                // A right edge of 1 closes the header on the right, because this is the last
                // column in this layout.
                var b5 = new Border() { Child = t5 ,Background=sfondo,BorderBrush=colorebold,BorderThickness=new Thickness(1,1,1,1)};
                gridpag.Children.Add(b5);
                Grid.SetColumn(b5, 7);
                Grid.SetRow(b5, 0);
            }
            else
			{
                // VAT-breakdown layout: code, percentage, imponibile, tax and total go in columns
                // 4 to 8.
                var t8 = new TextBlock() { FontSize = fs, Text = $"Codice IVA", HorizontalTextAlignment=TextAlignment.Center, };
                var b8 = new Border() { Child = t8,Background = sfondo, BorderBrush = colorebold,BorderThickness=new Thickness(1,1,0,1) };
                gridpag.Children.Add(b8);
                Grid.SetColumn(b8, 4);
                Grid.SetRow(b8, 0);

                var t8b = new TextBlock() { FontSize = fs, Text = $"Percentuale IVA" ,HorizontalTextAlignment=TextAlignment.Center};

                var b8b = new Border() { Child = t8b,Background = sfondo,BorderBrush = colorebold,BorderThickness=new Thickness(1,1,0,1) }; 

                gridpag.Children.Add(b8b);
                Grid.SetColumn(b8b, 5);
                Grid.SetRow(b8b, 0);

                var t8c = new TextBlock() { FontSize = fs, Text = $"Imponibile", HorizontalTextAlignment=TextAlignment.Center};
                var b8c = new Border() { Child = t8c ,Background=sfondo,BorderBrush=colorebold,BorderThickness=new Thickness(1,1,0,1)};
                gridpag.Children.Add(b8c);
                Grid.SetColumn(b8c, 6);
                Grid.SetRow(b8c, 0);

                //Imposta
                var t5 = new TextBlock() { FontSize = fs, Text = $"Imposta", HorizontalTextAlignment=TextAlignment.Center };
                var b5 = new Border() { Child = t5 ,Background=sfondo,BorderBrush=colorebold,BorderThickness=new Thickness(1,1,0,1)};
                gridpag.Children.Add(b5);
                Grid.SetColumn(b5, 7);
                Grid.SetRow(b5, 0);

                //Totale

                var t9 = new TextBlock() { FontSize = fs, Text = $"Totale", HorizontalTextAlignment=TextAlignment.Center };
                // Column 8 is last here, so it takes the closing right edge.
                var b9 = new Border() { Child = t9 ,Background=sfondo,BorderBrush=colorebold,BorderThickness=new Thickness(1,1,1,1)}; 
                gridpag.Children.Add(b9);
                Grid.SetColumn(b9, 8);
                Grid.SetRow(b9, 0);
            }
        }
        /// <summary>
        /// Appends one Auto row and places eight cells in row riga. riga must equal the index of
        /// the row just added: after the header occupies row 0, the first document uses 1, the
        /// second 2, and so on. A mismatched riga stacks these cells onto another row and leaves
        /// the new row empty. Cells draw only vertical edges, so consecutive rows run together
        /// without horizontal rules.
        /// </summary>
        internal static void AddDocsUscitaItem(DocumentoUscita doc, Grid gridpag,int riga, SolidColorBrush colorebold, SolidColorBrush sfondo)
        {

            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

            var fs = 10.0;
            // The same padding of 3 goes on every side of each data cell; the header cells have
            // none.
            var padding = 3;
            // The causale's ToString text, passed through SplitCamelCase, is left-aligned like the
            // name column.
            var t1 = new TextBlock() { FontSize = fs, Text = $"{doc.Causale.ToString().SplitCamelCase() }",HorizontalTextAlignment=TextAlignment.Left};
            var b = new Border() { Child = t1, BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 0),Padding=new Thickness(padding,padding,padding,padding),Background=sfondo}; 
            gridpag.Children.Add(b);
            Grid.SetColumn(b, 0);
            Grid.SetRow(b, riga);
            var t2 = new TextBlock() { FontSize = fs, Text = $"{doc.Numero}",HorizontalTextAlignment=TextAlignment.Center };
            var b2 = new Border() { Child = t2, BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 0),Padding=new Thickness(padding,padding,padding,padding) ,Background=sfondo};
            gridpag.Children.Add(b2);
            Grid.SetColumn(b2, 1);
            Grid.SetRow(b2, riga);
            // The "d" format gives the short date pattern of the current culture.
            var t3 = new TextBlock() { FontSize = fs, Text = $"{doc.Data.ToString("d")}",HorizontalTextAlignment=TextAlignment.Center };
            var b3 = new Border() { Child = t3, BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 0),Padding=new Thickness(padding,padding,padding,padding) ,Background=sfondo};
            gridpag.Children.Add(b3);
            Grid.SetColumn(b3, 2);
            Grid.SetRow(b3, riga);
            // With no client, the null-conditional and the coalesce leave the cell blank instead
            // of throwing.
            var t7 = new TextBlock() { FontSize = fs, Text = $"{doc.Cliente?.Nome ?? ""}", HorizontalTextAlignment=TextAlignment.Left };
            var b7 = new Border() { Child = t7, BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 0),Padding=new Thickness(padding,padding,padding,padding) ,Background=sfondo};
            gridpag.Children.Add(b7);
            Grid.SetColumn(b7, 3);
            Grid.SetRow(b7, riga);

            // Amounts use the "c" currency format of the current culture and are right-aligned so
            // digits line up.
            var t4 = new TextBlock() { FontSize = fs, Text = $"{doc.ImponibileContabile.ToString("c")}", HorizontalTextAlignment=TextAlignment.Right };
            var b4 = new Border() { Child = t4, BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 0),Padding=new Thickness(padding,padding,padding,padding) ,Background=sfondo};
            gridpag.Children.Add(b4);
            Grid.SetColumn(b4, 4);
            Grid.SetRow(b4, riga);

            // The cauzione column is left empty but still gets a bordered cell, so the vertical
            // line and background continue through this row.
            var t4b = new TextBlock() { FontSize = fs, Text = "",HorizontalTextAlignment=TextAlignment.Right};

            var b4b = new Border() { Child = t4b, BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 0),Padding=new Thickness(padding,padding,padding,padding) ,Background=sfondo};

            gridpag.Children.Add(b4b);
            Grid.SetColumn(b4b, 5);
            Grid.SetRow(b4b, riga);

            var t4c = new TextBlock() { FontSize = fs, Text = $"{doc.IVAContabile.ToString("c")}", HorizontalTextAlignment=TextAlignment.Right };
            var b4c = new Border() { Child = t4c, BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 0),Padding=new Thickness(padding,padding,padding,padding) ,Background=sfondo};
            gridpag.Children.Add(b4c);
            Grid.SetColumn(b4c, 6);
            Grid.SetRow(b4c, riga);

            // The total lands in column 7 with a right edge, which matches the last column of the
            // complete header layout.
            var t5 = new TextBlock() { FontSize = fs, Text = $"{doc.TotaleContabile.ToString("c")}", HorizontalTextAlignment=TextAlignment.Right };
            var b5 = new Border() { Child = t5, BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 1, 0),Padding=new Thickness(padding,padding,padding,padding) ,Background=sfondo};
            gridpag.Children.Add(b5);
            Grid.SetColumn(b5, 7);
            Grid.SetRow(b5, riga);
        }
    }
}
