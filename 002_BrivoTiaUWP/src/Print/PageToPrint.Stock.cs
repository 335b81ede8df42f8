/*
 * Builds a four-column stock table inside a XAML Grid for printing: one static method adds a row
 * of header labels, the other adds one data row for a single stock item. Both follow the same
 * pattern per column: create a TextBlock, wrap it in a Border sharing the caller's brush, padding
 * and background, add the Border to the grid's children, then place it with the Grid column and
 * row attached properties. AddHeaderStock adds no RowDefinition, so row riga must already exist.
 * AddStock appends a new auto-height row but still places its cells at the riga it is given, so
 * the caller must pass the index of that appended row (the row count before the call) for the
 * cells to land in it.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Xamarin.Forms.Platform.UWP;
using Button = Windows.UI.Xaml.Controls.Button;
using Grid = Windows.UI.Xaml.Controls.Grid;
using Image = Windows.UI.Xaml.Controls.Image;

namespace BrivoTia.UWP.Print
{
    public sealed partial class PageToPrint : Windows.UI.Xaml.Controls.Page
    {
        /// <summary>
        /// Header cells use font size 10 and colorebold for both text and border. A thickness of
        /// (1,1,0,1) draws the left, top and bottom edges but not the right one, so each cell's
        /// left edge acts as the previous cell's right edge and the lines stay a single unit wide.
        /// </summary>
        internal static void AddHeaderStock(Grid gridlotti,int riga, SolidColorBrush colorebold, SolidColorBrush sfondo)
        {
            int fonttesto = 10;
            int Spessore = 2;
            // XamlAutoFontFamily is the platform's default XAML font, shared by every cell so the
            // header and data rows match.
            var font = FontFamily.XamlAutoFontFamily;

            var textBlock = new TextBlock
            {
                FontFamily = font,
                FontSize = fonttesto,
                Text = "Prodotto",
                HorizontalTextAlignment = TextAlignment.Center,
                Foreground = colorebold
            };

            var borderTesto = new Border()
            {
                Child = textBlock,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 1, 0, 1),
                Padding = new Thickness(Spessore),
                Background = sfondo
            };

            gridlotti.Children.Add(borderTesto);
            // Without SetColumn and SetRow the Border would fall into column 0, row 0 and overlap
            // the other cells there.
            Grid.SetColumn(borderTesto, 0);
            Grid.SetRow(borderTesto, riga);




            textBlock = new TextBlock
            {
                FontFamily = font,
                FontSize = fonttesto,
                Text = "Taglia",
                HorizontalTextAlignment = TextAlignment.Center,
                Foreground = colorebold
            };

           borderTesto = new Border()
            {
                Child = textBlock,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 1, 0, 1),
                Padding = new Thickness(Spessore),
                Background = sfondo
            };

            gridlotti.Children.Add(borderTesto);
            Grid.SetColumn(borderTesto, 1);
            Grid.SetRow(borderTesto, riga);


            textBlock = new TextBlock
            {
                FontFamily = font,
                FontSize = fonttesto,
                Text = "Costo",
                HorizontalTextAlignment = TextAlignment.Center,
                Foreground = colorebold
            };

            borderTesto = new Border()
            {
                Child = textBlock,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 1, 0, 1),
                Padding = new Thickness(Spessore),
                Background = sfondo
            };

            gridlotti.Children.Add(borderTesto);
            Grid.SetColumn(borderTesto, 2);
            Grid.SetRow(borderTesto, riga);

            textBlock = new TextBlock
            {
                FontFamily = font,
                FontSize = fonttesto,
                Text = "Residuo",
                HorizontalTextAlignment = TextAlignment.Center,
                Foreground = colorebold
            };

            // Only the last column closes the table on the right, so its border is 1 on all four
            // sides.
            borderTesto = new Border()
            {
                Child = textBlock,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 1, 1, 1),
                Padding = new Thickness(Spessore),
                Background = sfondo
            };

            gridlotti.Children.Add(borderTesto);
            Grid.SetColumn(borderTesto, 3);
            Grid.SetRow(borderTesto, riga);





        }


        /// <summary>
        /// Data cells use font size 14 and take their text colour from the TextBlock default rather
        /// than colorebold, which is used only for the border lines.
        /// </summary>
        internal static void AddStock(Models.Stock stock ,string categoriaCliente, Grid gridlotti, int riga, SolidColorBrush colorebold, SolidColorBrush sfondo)
        {

            // An Auto row grows to fit the tallest of its four cells, so a long description or
            // title makes the whole row taller.
            gridlotti.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            int fonttesto = 14;
            int Spessore = 2;
            var font = FontFamily.XamlAutoFontFamily;

            var textBlock = new TextBlock
            {
                FontFamily = font,
                FontSize = fonttesto,
                Text = stock.Titolo1,
                HorizontalTextAlignment = TextAlignment.Left
            };

            // Data cells draw only their left edge (1,0,0,0), with no top or bottom, so stacked
            // rows form unbroken vertical column lines and no horizontal rules between items.
            var borderTesto = new Border()
            {
                Child = textBlock,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 0, 0, 0),
                Padding = new Thickness(Spessore),
                Background = sfondo
            };

            gridlotti.Children.Add(borderTesto);
            Grid.SetColumn(borderTesto, 0);
            Grid.SetRow(borderTesto, riga);


            textBlock = new TextBlock
            {
                FontFamily = font,
                FontSize = fonttesto,
                Text = stock.Description??"",
                HorizontalTextAlignment = TextAlignment.Center
            };

            borderTesto = new Border()
            {
                Child = textBlock,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 0, 0, 0),
                Padding = new Thickness(Spessore),
                Background = sfondo
            };
            
            gridlotti.Children.Add(borderTesto);
            Grid.SetColumn(borderTesto, 1);
            Grid.SetRow(borderTesto, riga);


            textBlock = new TextBlock
            {
                FontFamily = font,
                FontSize = fonttesto,
                Text = String.Format("{0:c2}", stock.Lotto.Prezzo),
                HorizontalTextAlignment = TextAlignment.Center
            };

             borderTesto = new Border()
            {
                Child = textBlock,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 0, 0, 0),
                Padding = new Thickness(Spessore),
                Background = sfondo
            };

            gridlotti.Children.Add(borderTesto);
            Grid.SetColumn(borderTesto, 2);
            Grid.SetRow(borderTesto, riga);


            textBlock = new TextBlock
            {
                FontFamily = font,
                FontSize = fonttesto,
                Text = stock.Lotto.Quanto.ToString() ,
                HorizontalTextAlignment = TextAlignment.Right
            };

           // The last data column draws both left and right edges (1,0,1,0), matching the closed
           // right side of the header.
           borderTesto = new Border()
            {
                Child = textBlock,
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 0, 1, 0),
                Padding = new Thickness(Spessore),
                Background = sfondo
            };

            gridlotti.Children.Add(borderTesto);
            Grid.SetColumn(borderTesto, 3);
            Grid.SetRow(borderTesto, riga);

        }




    }
}
