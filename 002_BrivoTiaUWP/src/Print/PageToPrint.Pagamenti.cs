/*
 * Builds the payments table of a printed page as a ten-column XAML Grid, and declares the kinds of
 * document that can be printed. AddHeaderPagamentiItem sets up all ten column definitions and
 * fills an auto-height row 0 with bordered, shaded labels. AddFooterPagamentiItem adds one more
 * star-height row at the index the caller passes and fills it with empty borders that only draw
 * cell edges. The header must run first on a grid with no rows or columns yet, because it creates
 * the columns the footer's cells are placed in.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

// Il modello di elemento per la pagina vuota è documentato all'indirizzo https://go.microsoft.com/fwlink/?LinkId=234238

namespace BrivoTia.UWP
{
    /// <summary>
    /// Each member has an explicit integer value (0, 1, 2), so casting to or from int keeps the
    /// same mapping even if the members are reordered.
    /// </summary>
    enum DocumentoInStampa
    {
        Etichetta = 0,
        DocumentoIngresso = 1,
        DocumentoUscita = 2
    }
}

namespace BrivoTia.UWP.Print
{
    public sealed partial class PageToPrint : Page
    {
        /// <summary>
        /// Adds the column layout and a single header row of ten labelled cells to an empty grid;
        /// sfondo fills each cell's background and colorebold draws its border.
        /// </summary>
        internal static void AddHeaderPagamentiItem(Grid gridpag, SolidColorBrush colorebold, SolidColorBrush sfondo)
        {
            // Star widths are relative shares of the grid width: 3, 2, 1, 1, 2, 1, 1, 1, 1, 1 sum
            // to 14, so on a 700-pixel-wide grid column 0 gets 150 px, columns 1 and 4 get 100 px
            // each, and the others get 50 px each.
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            // Auto height sizes the header row to its tallest label, so it does not share space
            // with star rows added later.
            gridpag.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

            // One font size is used for every header label so the row has a uniform text height.
            int fsize = 10;

            // Centres the text horizontally within the cell; the Border wrapping it stretches
            // across the whole column.
            TextBlock textBlock = new TextBlock()
            {
                FontSize = fsize,
                Text = "Fornitore/Cliente",
                HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center
            };
            // Thickness order is left, top, right, bottom; leaving the right edge at 0 keeps
            // neighbouring cells from drawing a doubled vertical line, since the next cell's left
            // edge is the divider.
            Border border = new Border()
            {
                Child = textBlock,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1)
            };
            // Grid.SetColumn and Grid.SetRow are attached properties, so setting them just after
            // adding the element still positions it.
            gridpag.Children.Add(border);
            Grid.SetColumn(border, 0);
            // The header goes in row 0, which is the row added above only when the grid starts
            // with no row definitions.
            Grid.SetRow(border, 0);

            // The variables are reused, but each assignment creates a new element; the border
            // already added to Children keeps its own text block.
            textBlock = new TextBlock()
            {
                FontSize = fsize,
                Text = "Documento",
                HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center
            };
            // Same border pattern as the first cell: top, left and bottom edges, with the right
            // edge left to the next cell.
            border = new Border()
            {
                Child = textBlock,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1)
            };
            gridpag.Children.Add(border);
            Grid.SetColumn(border, 1);
            Grid.SetRow(border, 0);

            textBlock = new TextBlock()
            {
                FontSize = fsize,
                Text = "Numero",
                HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center
            };
            border = new Border()
            {
                Child = textBlock,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1)
            };
            gridpag.Children.Add(border);
            Grid.SetColumn(border, 2);
            // Columns 2 and 3 are the two narrowest (1/14 each), so short labels fit on one line
            // at this font size.
            Grid.SetRow(border, 0);

            textBlock = new TextBlock()
            {
                FontSize = fsize,
                Text = "Data",
                HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center
            };
            border = new Border()
            {
                Child = textBlock,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1)
            };
            gridpag.Children.Add(border);
            Grid.SetColumn(border, 3);
            Grid.SetRow(border, 0);

            textBlock = new TextBlock()
            {
                FontSize = fsize,
                Text = "Metodo",
                HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center
            };
            border = new Border()
            {
                Child = textBlock,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1)
            };
            // Column 4 shares the 2/14 width of column 1, the only other wide column besides
            // column 0.
            gridpag.Children.Add(border);
            Grid.SetColumn(border, 4);
            Grid.SetRow(border, 0);

            textBlock = new TextBlock()
            {
                FontSize = fsize,
                Text = "Scadenza",
                HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center
            };
            border = new Border()
            {
                Child = textBlock,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1)
            };
            gridpag.Children.Add(border);
            Grid.SetColumn(border, 5);
            Grid.SetRow(border, 0);

            textBlock = new TextBlock()
            {
                FontSize = fsize,
                Text = "Importo",
                HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center
            };
            border = new Border()
            {
                Child = textBlock,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1)
            };
            gridpag.Children.Add(border);
            Grid.SetColumn(border, 6);
            Grid.SetRow(border, 0);

            textBlock = new TextBlock()
            {
                FontSize = fsize,
                Text = "Pagato",
                HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center
            };
            border = new Border()
            {
                Child = textBlock,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1)
            };
            gridpag.Children.Add(border);
            Grid.SetColumn(border, 7);
            Grid.SetRow(border, 0);

            textBlock = new TextBlock()
            {
                FontSize = fsize,
                Text = "Saldo",
                HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center
            };
            border = new Border()
            {
                Child = textBlock,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1)
            };
            // Each cell up to column 8 still leaves its right edge at 0.
            gridpag.Children.Add(border);
            Grid.SetColumn(border, 8);
            Grid.SetRow(border, 0);

            textBlock = new TextBlock()
            {
                FontSize = fsize,
                Text = "Rata",
                HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center
            };
            // Only the last cell draws all four edges, which closes the table's right side.
            border = new Border()
            {
                Child = textBlock,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 1, 1)
            };
            // After this call the grid has ten columns, one row and ten children, one per column.
            gridpag.Children.Add(border);
            Grid.SetColumn(border, 9);
            Grid.SetRow(border, 0);
        }

        /// <summary>
        /// Adds an empty closing row at index riga: ten borders with no content and no background
        /// that draw only edges. Columns must already exist, for example from
        /// AddHeaderPagamentiItem.
        /// </summary>
        internal static void AddFooterPagamentiItem(Grid gridlotti, int riga, SolidColorBrush colorebold)
        {
            // A star row takes a share of any height left after auto and fixed rows, split among
            // all star rows; the caller is expected to pass as riga the index of this newly added
            // row.
            gridlotti.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

            // Top thickness is 0 so the row above supplies the upper line; each cell draws its own
            // left and bottom edges.
            Border border = new Border()
            {
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 0, 0, 1)
            };
            gridlotti.Children.Add(border);
            Grid.SetColumn(border, 0);
            // Every cell in this method goes in the same row riga, with only the column changing.
            Grid.SetRow(border, riga);

            border = new Border()
            {
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 0, 0, 1)
            };
            gridlotti.Children.Add(border);
            Grid.SetColumn(border, 1);
            Grid.SetRow(border, riga);

            border = new Border()
            {
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 0, 0, 1)
            };
            gridlotti.Children.Add(border);
            Grid.SetColumn(border, 2);
            Grid.SetRow(border, riga);

            border = new Border()
            {
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 0, 0, 1)
            };
            gridlotti.Children.Add(border);
            // The same left-and-bottom pattern repeats for every column up to 8, matching the
            // header's left-edge dividers.
            Grid.SetColumn(border, 3);
            Grid.SetRow(border, riga);

            border = new Border()
            {
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 0, 0, 1)
            };
            gridlotti.Children.Add(border);
            Grid.SetColumn(border, 4);
            Grid.SetRow(border, riga);

            border = new Border()
            {
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 0, 0, 1)
            };
            gridlotti.Children.Add(border);
            Grid.SetColumn(border, 5);
            Grid.SetRow(border, riga);

            border = new Border()
            {
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 0, 0, 1)
            };
            gridlotti.Children.Add(border);
            Grid.SetColumn(border, 6);
            Grid.SetRow(border, riga);

            border = new Border()
            {
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 0, 0, 1)
            };
            gridlotti.Children.Add(border);
            Grid.SetColumn(border, 7);
            Grid.SetRow(border, riga);

            border = new Border()
            {
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 0, 0, 1)
            };
            gridlotti.Children.Add(border);
            Grid.SetColumn(border, 8);
            // As in the header, the right edge stays at 0 for column 8 so column 9's left edge is
            // the divider.
            Grid.SetRow(border, riga);

            // The last cell adds a right edge of 1, closing the right side of the table.
            border = new Border()
            {
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 0, 1, 1)
            };
            gridlotti.Children.Add(border);
            Grid.SetColumn(border, 9);
            // After this call the grid has one more row and ten more children, one per column.
            Grid.SetRow(border, riga);
        }
    }
}
