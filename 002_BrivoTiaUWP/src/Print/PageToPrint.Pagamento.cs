/*
 * Builds the table pieces of a printed page by adding rows, column definitions, bordered cells and
 * text blocks straight into a caller's Grid. Header methods define the columns and a shaded,
 * Auto-height title row at index 0. The item methods take a row index from the caller, append one
 * row definition and place cells at that index. For the cells to land in the new row, the caller
 * must pass the current row count. The header methods must run before any rows are added, because
 * they assume an empty grid. Each cell draws its left and bottom edges, and only the last column
 * also draws its right edge, so neighbouring cells share one line instead of doubling it.
 */
using Windows.UI;
using BrivoTia.Utils.Printer;
using BrivoTia.UWP.Printer;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Print = BrivoTia.Printer.Printer;

namespace BrivoTia.UWP.Print
{
    public sealed partial class PageToPrint : Page
    {
        /// <summary>
        /// Closes an eight-column table with an empty row of bordered cells, one per column from 0
        /// to 7. The vertical lines are drawn without any text, and the bottom line seals the
        /// table.
        /// </summary>
        internal static void AddFooterDocs(Grid gridlotti, int riga, SolidColorBrush colorebold)
        {
            // A Star height makes this row take whatever height is left after the Auto rows. When
            // the grid has a set height, the column lines therefore reach its bottom edge.
            gridlotti.RowDefinitions.Add(new RowDefinition { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Star) });

            // Each border has thickness (left 1, top 0, right 0, bottom 1). Top is zero because
            // the row above already drew its bottom edge.
            var b1 = new Border
            {
                BorderBrush = colorebold,
                BorderThickness =
                    new Windows.UI.Xaml.Thickness(1, 0, 0, 1)
            };
            gridlotti.Children.Add(b1);
            Grid.SetColumn(b1, 0);
            Grid.SetRow(b1, riga);

            var b2 = new Border
            {
                BorderBrush = colorebold,
                BorderThickness =
                    new Windows.UI.Xaml.Thickness(1, 0, 0, 1)
            };
            gridlotti.Children.Add(b2);
            Grid.SetColumn(b2, 1);
            Grid.SetRow(b2, riga);

            var b3 = new Border
            {
                BorderBrush = colorebold,
                BorderThickness =
                    new Windows.UI.Xaml.Thickness(1, 0, 0, 1)
            };
            gridlotti.Children.Add(b3);
            Grid.SetColumn(b3, 2);
            Grid.SetRow(b3, riga);

            var b4 = new Border
            {
                BorderBrush = colorebold,
                BorderThickness =
                    new Windows.UI.Xaml.Thickness(1, 0, 0, 1)
            };
            gridlotti.Children.Add(b4);
            Grid.SetColumn(b4, 3);
            Grid.SetRow(b4, riga);

            var b5 = new Border
            {
                BorderBrush = colorebold,
                BorderThickness =
                    new Windows.UI.Xaml.Thickness(1, 0, 0, 1)
            };
            gridlotti.Children.Add(b5);
            Grid.SetColumn(b5, 4);
            Grid.SetRow(b5, riga);

            var b6 = new Border
            {
                BorderBrush = colorebold,
                BorderThickness =
                    new Windows.UI.Xaml.Thickness(1, 0, 0, 1)
            };
            gridlotti.Children.Add(b6);
            Grid.SetColumn(b6, 5);
            Grid.SetRow(b6, riga);

            var b7 = new Border
            {
                BorderBrush = colorebold,
                BorderThickness =
                    new Windows.UI.Xaml.Thickness(1, 0, 0, 1)
            };
            gridlotti.Children.Add(b7);
            Grid.SetColumn(b7, 6);
            Grid.SetRow(b7, riga);

            // Only the last column adds a right edge. Giving every cell one would double the line
            // between neighbours.
            var b8 = new Border
            {
                BorderBrush = colorebold,
                BorderThickness =
                    new Windows.UI.Xaml.Thickness(1, 0, 1, 1)
            };
            gridlotti.Children.Add(b8);
            Grid.SetColumn(b8, 7);
            Grid.SetRow(b8, riga);
        }

        /// <summary>
        /// Sets up a three-column payment table and fills its header row with three shaded cells.
        /// Columns are appended, not replaced. Calling this on a grid that already has columns adds
        /// three more, while the header cells still go to columns 0 to 2.
        /// </summary>
        internal static void AddHeaderPagamento(Grid gridpag, SolidColorBrush colorebold, SolidColorBrush sfondo)
        {
            // Star widths split the width 1:3:2. For example, 600 units of width give 100, 300 and
            // 200.
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new Windows.UI.Xaml.GridLength(3, Windows.UI.Xaml.GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new Windows.UI.Xaml.GridLength(2, Windows.UI.Xaml.GridUnitType.Star) });
            // An Auto row fits the height of the header text, unlike the Star footer row that
            // fills the remaining space.
            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });

            var fontsize1 = 12;

            TextBlock tblData = new TextBlock()
            {
                FontSize = fontsize1,
                Text = "Codice",
                HorizontalTextAlignment = TextAlignment.Center,
            };

            // Header cells also draw a top edge (1, 1, 0, 1), because no row sits above them to
            // supply one.
            Border b1 = new Border()
            {
                Child = tblData,
                Background =  sfondo,
                BorderBrush = colorebold,
                BorderThickness =
                    new Windows.UI.Xaml.Thickness(1, 1, 0, 1)
            };
            gridpag.Children.Add(b1);
            Grid.SetColumn(b1, 0);
            Grid.SetRow(b1, 0);

            TextBlock tblNum = new TextBlock()
            {
                FontSize = fontsize1,
                Text = "Cliente",
                HorizontalTextAlignment = TextAlignment.Center
            };

            Border b2 = new Border()
            {
                Child = tblNum,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness =
                    new Windows.UI.Xaml.Thickness(1, 1, 0, 1)
            };
            gridpag.Children.Add(b2);
            Grid.SetColumn(b2, 1);
            Grid.SetRow(b2, 0);



            TextBlock tblPd = new TextBlock()
            {
                FontSize = fontsize1,
                Text = "Importo",
                HorizontalTextAlignment = TextAlignment.Center
            };
            // The last header cell closes the right side with thickness 1 on all four edges.
            Border b5 = new Border()
            {
                Child = tblPd,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness =
                    new Windows.UI.Xaml.Thickness(1, 1, 1, 1)
            };
            gridpag.Children.Add(b5);
            Grid.SetColumn(b5, 2);
            Grid.SetRow(b5, 0);

            
        }

        /// <summary>
        /// Adds a bold total line to the three-column payment table. The label goes in column 1 and
        /// the amount in column 2. Neither is wrapped in a Border, so this row has no grid lines of
        /// its own. The caller passes riga as the index of the row appended here.
        /// </summary>
        internal static void AddTotaleItem(decimal totale, Grid gridpag, int riga, SolidColorBrush colorebold)
        {
            // Auto height keeps the total row as tall as its text, so the Star footer row can
            // still take the rest.
            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
            var fontsize1 = 12;
            var leftmargin = 3;
            // The "c" format uses the current culture's currency symbol, separators and decimals.
            // Right alignment lines up amounts of different lengths at the column's right edge.
            TextBlock tblRit = new TextBlock()
            {
                FontSize = fontsize1,
                Text = $"{totale:c}",
                FontWeight = FontWeights.Bold,
                HorizontalTextAlignment = TextAlignment.Right
            };

            gridpag.Children.Add(tblRit);
            Grid.SetColumn(tblRit, 2);
            Grid.SetRow(tblRit, riga);

            // Centred in the customer column, this label sits to the left of the amount.
            TextBlock tblClie = new TextBlock()
            {
                FontSize = fontsize1,
                Text = "Totale",
                HorizontalTextAlignment = TextAlignment.Center,
                FontWeight = FontWeights.Bold,
            };
            gridpag.Children.Add(tblClie);
            Grid.SetColumn(tblClie, 1);
            Grid.SetRow(tblClie, riga);
        }

        /// <summary>
        /// Three-column version of the closing row. It matches the layout set by
        /// AddHeaderPagamento, with empty bordered cells in columns 0 to 2 of row riga.
        /// </summary>
        internal static void AddFooterPagamentoItem(Grid gridlotti, int riga, SolidColorBrush colorebold)
        {
            // Star height lets this last row stretch the column lines to the bottom of the grid's
            // space, as in AddFooterDocs.
            gridlotti.RowDefinitions.Add(new RowDefinition { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Star) });

            var b2 = new Border
            {
                BorderBrush = colorebold,
                BorderThickness =
                    new Windows.UI.Xaml.Thickness(1, 0, 0, 1)
            };
            gridlotti.Children.Add(b2);
            Grid.SetColumn(b2, 0);
            Grid.SetRow(b2, riga);

            var b3 = new Border
            {
                BorderBrush = colorebold,
                BorderThickness =
                    new Windows.UI.Xaml.Thickness(1, 0, 0, 1)
            };
            gridlotti.Children.Add(b3);
            Grid.SetColumn(b3, 1);
            Grid.SetRow(b3, riga);

            // The third and last column also draws the right edge, closing the table's outline.
            var b8 = new Border
            {
                BorderBrush = colorebold,
                BorderThickness =
                    new Windows.UI.Xaml.Thickness(1, 0, 1, 1)
            };
            gridlotti.Children.Add(b8);
            Grid.SetColumn(b8, 2);
            Grid.SetRow(b8, riga);
        }

        /// <summary>
        /// Sets up the seven-column version of the payment table and fills its shaded header row.
        /// The font is smaller than in AddHeaderPagamento so that more titles fit across the same
        /// width. Like that method, it appends columns and writes header cells into columns 0 to 6
        /// of row 0, so it expects a grid with no columns or rows yet.
        /// </summary>
        internal static void AddHeaderPagamentoCompleto(Grid gridpag, SolidColorBrush colorebold, SolidColorBrush sfondo)
        {
            // The seven star weights are 1, 1, 3, 3, 1, 1, 1, which total 11. On 1100 units of
            // width, columns 2 and 3 get 300 each and the others get 100 each.
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new Windows.UI.Xaml.GridLength(3, Windows.UI.Xaml.GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new Windows.UI.Xaml.GridLength(3, Windows.UI.Xaml.GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Star) });

            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });

            // Font size 10 here against 12 in the three-column header lets the seven shorter
            // titles fit their narrower columns.
            var fontsize1 = 10;

            // Header cells run left to right in the same order as their column indices. Each new
            // data column needs a matching ColumnDefinition above, or it lands in the last column.
            TextBlock tblDr = new TextBlock()
            {
                FontSize = fontsize1,
                Text = "Data reg.",
                HorizontalTextAlignment = TextAlignment.Center,
            };
            Border b0 = new Border()
            {
                Child = tblDr,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness =
                    new Windows.UI.Xaml.Thickness(1, 1, 0, 1)
            };
            gridpag.Children.Add(b0);
            Grid.SetColumn(b0, 0);
            Grid.SetRow(b0, 0);

            TextBlock tblData = new TextBlock()
            {
                FontSize = fontsize1,
                Text = "Codice",
                HorizontalTextAlignment = TextAlignment.Center,
            };

            Border b1 = new Border()
            {
                Child = tblData,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness =
                    new Windows.UI.Xaml.Thickness(1, 1, 0, 1)
            };
            gridpag.Children.Add(b1);
            Grid.SetColumn(b1, 1);
            Grid.SetRow(b1, 0);

            TextBlock tblNum = new TextBlock()
            {
                FontSize = fontsize1,
                Text = "Cliente",
                HorizontalTextAlignment = TextAlignment.Center
            };

            Border b2 = new Border()
            {
                Child = tblNum,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness =
                    new Windows.UI.Xaml.Thickness(1, 1, 0, 1)
            };
            gridpag.Children.Add(b2);
            Grid.SetColumn(b2, 2);
            Grid.SetRow(b2, 0);


            TextBlock tblMemo = new TextBlock()
            {
                FontSize = fontsize1,
                Text = "Documenti",
                HorizontalTextAlignment = TextAlignment.Center
            };

            Border b3 = new Border()
            {
                Child = tblMemo,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness =
                    new Windows.UI.Xaml.Thickness(1, 1, 0, 1)
            };
            gridpag.Children.Add(b3);
            Grid.SetColumn(b3, 3);
            Grid.SetRow(b3, 0);


            TextBlock tblPaga = new TextBlock()
            {
                FontSize = fontsize1,
                Text = "Modalità",
                HorizontalTextAlignment = TextAlignment.Center
            };
            Border b4 = new Border()
            {
                Child = tblPaga,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness =
                    new Windows.UI.Xaml.Thickness(1, 1, 0, 1)
            };
            gridpag.Children.Add(b4);
            Grid.SetColumn(b4, 4);
            Grid.SetRow(b4, 0);

            TextBlock tblPd = new TextBlock()
            {
                FontSize = fontsize1,
                Text = "Importo",
                HorizontalTextAlignment = TextAlignment.Center
            };
            Border b5 = new Border()
            {
                Child = tblPd,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness =
                    new Windows.UI.Xaml.Thickness(1, 1, 0, 1)
            };
            gridpag.Children.Add(b5);
            Grid.SetColumn(b5, 5);
            Grid.SetRow(b5, 0);

            TextBlock tblAR = new TextBlock()
            {
                FontSize = fontsize1,
                Text = "Saldare",
                HorizontalTextAlignment = TextAlignment.Center
            };
            // Only this last header cell has thickness 1 on all four sides. Every earlier cell
            // leaves its right edge to the next cell's left edge.
            Border b6 = new Border()
            {
                Child = tblAR,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness =
                    new Windows.UI.Xaml.Thickness(1, 1, 1, 1)
            };
            gridpag.Children.Add(b6);
            Grid.SetColumn(b6, 6);
            Grid.SetRow(b6, 0);
        }
    }
}
