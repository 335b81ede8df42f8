/*
 * Builds the header row and a footer row of a daily report table, laid out as a XAML Grid for
 * printing. AddHeaderReportGiornaliero defines the grid's eight columns and fills row 0 with
 * labelled, shaded cells. AddFooterPagamentoCompleto appends a row of empty bordered cells at a
 * row index given by the caller. Both methods draw their lines with the caller's brush, so the
 * header and footer can share one line color. Each cell draws only some of its edges, so
 * neighbouring cells share a single line instead of drawing two.
 */
using BrivoTia;
using BrivoTia.UWP;
using BrivoTia.UWP.Print;
using System.Runtime.InteropServices.WindowsRuntime;
using BrivoTia.Classi;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Printing;
using ZXing.QrCode.Internal;
using Windows.Data.Xml.Dom;
using static System.Collections.Specialized.BitVector32;
using static BrivoTia.UWP.Print.PrintHelperNew;
using Windows.UI.Popups;

namespace BrivoTia.UWP.Print
{
    public sealed partial class PageToPrint : Page
    {



        /// <summary>
        /// Adds one star-height row and seven empty bordered cells in columns 0 to 6 at row riga.
        /// The cells are placed by riga, not by the index of the new row, so they land in that row
        /// only when riga equals the row count before the call. For example, a grid with a header
        /// row 0 and three data rows needs riga = 4.
        /// </summary>
        internal static void AddFooterPagamentoCompleto(Grid gridlotti, int riga, SolidColorBrush colorebold)
        {

            // A star row takes a share of the height left over after Auto and pixel rows are
            // sized.
            gridlotti.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            // Only the left and bottom edges are drawn. The top line comes from the row above, and
            // each right line comes from the next cell's left edge.
            var borderfooter1 = new Border() { BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 1) };
            gridlotti.Children.Add(borderfooter1);
            Grid.SetColumn(borderfooter1, 0);
            Grid.SetRow(borderfooter1, riga);

            borderfooter1 = new Border() { BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 1) };
            gridlotti.Children.Add(borderfooter1);
            Grid.SetColumn(borderfooter1, 1);
            Grid.SetRow(borderfooter1, riga);


            borderfooter1 = new Border() { BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 1) };
            gridlotti.Children.Add(borderfooter1);
            Grid.SetColumn(borderfooter1, 2);
            Grid.SetRow(borderfooter1, riga);



            borderfooter1 = new Border() { BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 1) };
            gridlotti.Children.Add(borderfooter1);
            Grid.SetColumn(borderfooter1, 3);
            Grid.SetRow(borderfooter1, riga);

            borderfooter1 = new Border() { BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 1) };
            gridlotti.Children.Add(borderfooter1);
            Grid.SetColumn(borderfooter1, 4);
            Grid.SetRow(borderfooter1, riga);

            borderfooter1 = new Border() { BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 1) };
            gridlotti.Children.Add(borderfooter1);
            Grid.SetColumn(borderfooter1, 5);
            Grid.SetRow(borderfooter1, riga);

            // Column 6 also draws its right edge, which closes the table on the right.
            borderfooter1 = new Border() { BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 1, 1) };
            gridlotti.Children.Add(borderfooter1);
            Grid.SetColumn(borderfooter1, 6);
            Grid.SetRow(borderfooter1, riga);




        }










        /// <summary>
        /// Creates the column layout that later rows rely on, then adds row 0 with one header cell
        /// per column. The grid should have no columns yet, because the code assumes that indexes 0
        /// to 7 are the columns added here.
        /// </summary>
        internal static void AddHeaderReportGiornaliero(Grid gridpag, SolidColorBrush colorebold, SolidColorBrush sfondo)
        {
            // Star widths split the available width in proportion. The stars sum to 10.9, so
            // column 0 gets 1.4/10.9, about 12.8 percent, and column 2 gets 3.5/10.9, about 32
            // percent.
            gridpag.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.4, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3.5, GridUnitType.Star) });
            // Zero-pixel columns take no width, so cells placed in columns 3, 6 and 7 add no
            // visible width to the table.
            gridpag.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Pixel) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Pixel) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Pixel) });

            // Auto height sizes the header row to fit its text rather than sharing star space with
            // other rows.
            gridpag.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            double fontsize = 10;
            var TextBlock = new TextBlock() { FontSize = fontsize, Text = "Data", HorizontalTextAlignment = TextAlignment.Center };
            var center = TextBlock;
            // Draws the left, top and bottom edges only. The next cell's left edge supplies this
            // cell's right line.
            var borderTest = new Border() { Child = center, Background = sfondo, BorderBrush = colorebold, BorderThickness = new Thickness(1, 1, 0, 1) };

            gridpag.Children.Add(borderTest);
            Grid.SetColumn(borderTest, 0);
            Grid.SetRow(borderTest, 0);


            TextBlock = new TextBlock() { FontSize = fontsize, Text = "Causale", HorizontalTextAlignment = TextAlignment.Center };
            center = TextBlock;
            var border = new Border() { Child = center, Background = sfondo, BorderBrush = colorebold, BorderThickness = new Thickness(1, 1, 0, 1) };
            gridpag.Children.Add(border);
            Grid.SetColumn(border, 1);
            Grid.SetRow(border, 0);



            TextBlock = new TextBlock() { FontSize = fontsize, Text = "Documento", HorizontalTextAlignment = TextAlignment.Center };
            center = TextBlock;
            border = new Border() { Child = center, Background = sfondo, BorderBrush = colorebold, BorderThickness = new Thickness(1, 1, 0, 1) };
            gridpag.Children.Add(border);
            Grid.SetColumn(border, 2);
            Grid.SetRow(border, 0);


            // An empty cell fills the zero-width column 3, so every column index has a cell in the
            // header row.
            TextBlock = new TextBlock() { FontSize = fontsize, Text = "", HorizontalTextAlignment = TextAlignment.Center };
            center = TextBlock;
            border = new Border() { Child = center, Background = sfondo, BorderBrush = colorebold, BorderThickness = new Thickness(1, 1, 0, 1) };
            gridpag.Children.Add(border);
            Grid.SetColumn(border, 3);
            Grid.SetRow(border, 0);

            TextBlock = new TextBlock() { FontSize = fontsize, Text = "Fornitore/Cliente", HorizontalTextAlignment = TextAlignment.Center };
            center = TextBlock;
            border = new Border() { Child = center, Background = sfondo, BorderBrush = colorebold, BorderThickness = new Thickness(1, 1, 0, 1) };
            gridpag.Children.Add(border);
            Grid.SetColumn(border, 4);
            Grid.SetRow(border, 0);


            TextBlock = new TextBlock() { FontSize = fontsize, Text = "Importo", HorizontalTextAlignment = TextAlignment.Center };
            center = TextBlock;
            // Importo is the last column with width, so it draws all four edges to close the
            // header on the right.
            border = new Border() { Child = center, Background = sfondo, BorderBrush = colorebold, BorderThickness = new Thickness(1, 1, 1, 1) };
            gridpag.Children.Add(border);
            Grid.SetColumn(border, 5);
            Grid.SetRow(border, 0);
            TextBlock = new TextBlock() { FontSize = fontsize, Text = "", HorizontalTextAlignment = TextAlignment.Center };
            center = TextBlock;
            // Column 6 has zero width, so this cell adds no width beside the Importo cell.
            border = new Border() { Child = center, Background = sfondo, BorderBrush = colorebold, BorderThickness = new Thickness(0, 1, 1, 1) };
            gridpag.Children.Add(border);
            Grid.SetColumn(border, 6);
            Grid.SetRow(border, 0);

            // Column 7 repeats column 6's empty, zero-width cell with the same top, right and
            // bottom edges.
            TextBlock = new TextBlock() { FontSize = fontsize, Text = "", HorizontalTextAlignment = TextAlignment.Center };
            center = TextBlock;
            border = new Border() { Child = center, Background = sfondo, BorderBrush = colorebold, BorderThickness = new Thickness(0, 1, 1, 1) };
            gridpag.Children.Add(border);
            Grid.SetColumn(border, 7);
            Grid.SetRow(border, 0);
        }
    }
}
