/*
 * Draws the column headings and a closing row of empty bordered cells for an eight-column print
 * table held in a XAML Grid. AddHeaderPrimaNotaItem creates the grid's eight columns and its first
 * row, then places one bordered, centred label in each column of row 0. AddFooterPrimaNotaItem
 * adds no columns and relies on the ones the header created, so the header must be built on the
 * same grid first. It then appends one more row and puts an empty bordered cell in each of the
 * eight columns at the row index it is given. In both rows only the right-most cell draws a right
 * edge, so neighbouring cells share one vertical line instead of drawing two.
 */
using BrivoTia.View.Export;
using BrivoTia.View.Controls.Stampa;

using Windows.ApplicationModel.Core;
using Windows.Graphics.Printing;
using Windows.Graphics.Printing.OptionDetails;
using Windows.UI;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using BrivoTia.View.Controls.Controlli;
using BrivoTia.Utils.Mobile;
using BrivoTia.UWP.Print;
using ScrollViewer = Windows.UI.Xaml.Controls.ScrollViewer;
using Grid = Windows.UI.Xaml.Controls.Grid;
using Visibility = Windows.UI.Xaml.Visibility;
using BrivoTia.Utils.Stampa;

namespace BrivoTia.UWP.Print
{
    public sealed partial class PageToPrint : Windows.UI.Xaml.Controls.Page
    {
        #region lotti

        /// <summary>
        /// Sets up the grid's columns and row 0 and fills row 0 with heading cells. It is meant to
        /// run on an empty grid, because it appends definitions rather than replacing them, and the
        /// column indexes 0 to 7 used here and in the footer assume these are the only columns.
        /// </summary>
        internal static void AddHeaderPrimaNotaItem(Grid gridpag, SolidColorBrush colorebold, SolidColorBrush sfondo)
        {
            // The star weights add up to 16.2, and each column gets its weight divided by that
            // total of the available width. On a grid 810 units wide, one star is 50, so the
            // columns get 50, 100, 250, 110, 150, 50, 50 and 50 units. The wide third column takes
            // about 31 percent of the width.
            gridpag.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2.2, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridpag.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // An Auto height lets row 0 grow to fit the 10-point labels rather than taking a share
            // of the leftover height.
            gridpag.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            // One font size is shared by all eight labels so the heading text stays even across
            // the row.
            double dimensionefont = 10;

            TextBlock textblockdata = new TextBlock()
            {
                FontSize = dimensionefont,
                Text = "Data",
                HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center
            };

            // The thickness order is left, top, right, bottom. Leaving out the right edge lets the
            // next cell's left edge draw the divider, so the line between two cells is one unit
            // thick, not two.
            Border blockborderdata = new Border()
            {
                Child = textblockdata,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1)
            };

            // Grid.SetColumn and Grid.SetRow set attached properties, so they work whether they
            // are called before or after the element is added to Children.
            gridpag.Children.Add(blockborderdata);
            Grid.SetColumn(blockborderdata, 0);
            Grid.SetRow(blockborderdata, 0);

            // Each heading repeats the same pattern: a centred TextBlock wrapped in a Border that
            // carries the background and frame. Only the text and the column index change from one
            // heading to the next.
            TextBlock textblockcausale = new TextBlock()
            {
                FontSize = dimensionefont,
                Text = "Causale",
                HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center
            };

            Border blockbordercausale = new Border()
            {
                Child = textblockcausale,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1)
            };

            gridpag.Children.Add(blockbordercausale);
            Grid.SetColumn(blockbordercausale, 1);
            Grid.SetRow(blockbordercausale, 0);

            TextBlock textblockdocumento = new TextBlock()
            {
                FontSize = dimensionefont,
                Text = "Documento",
                HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center
            };

            Border blockborderdocumento = new Border()
            {
                Child = textblockdocumento,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1)
            };

            gridpag.Children.Add(blockborderdocumento);
            Grid.SetColumn(blockborderdocumento, 2);
            Grid.SetRow(blockborderdocumento, 0);

            TextBlock textblockmetodo = new TextBlock()
            {
                FontSize = dimensionefont,
                Text = "Metodo",
                HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center
            };

            Border blockbordermetodo = new Border()
            {
                Child = textblockmetodo,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1)
            };

            gridpag.Children.Add(blockbordermetodo);
            Grid.SetColumn(blockbordermetodo, 3);
            Grid.SetRow(blockbordermetodo, 0);

            TextBlock textblockclientefornitore = new TextBlock()
            {
                FontSize = dimensionefont,
                Text = "Fornitore/Cliente",
                HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center
            };

            Border blockborderclientefornitore = new Border()
            {
                Child = textblockclientefornitore,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1)
            };

            gridpag.Children.Add(blockborderclientefornitore);
            Grid.SetColumn(blockborderclientefornitore, 4);
            Grid.SetRow(blockborderclientefornitore, 0);

            TextBlock textblockdare = new TextBlock()
            {
                FontSize = dimensionefont,
                Text = "Dare",
                HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center
            };

            Border blockborderdare = new Border()
            {
                Child = textblockdare,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1)
            };

            gridpag.Children.Add(blockborderdare);
            Grid.SetColumn(blockborderdare, 5);
            Grid.SetRow(blockborderdare, 0);

            TextBlock textblockavere = new TextBlock()
            {
                FontSize = dimensionefont,
                Text = "Avere",
                HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center
            };

            Border blockborderavere = new Border()
            {
                Child = textblockavere,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 0, 1)
            };

            gridpag.Children.Add(blockborderavere);
            Grid.SetColumn(blockborderavere, 6);
            Grid.SetRow(blockborderavere, 0);

            // This is the last heading. It sits in column 7, the last of the eight columns defined
            // above.
            TextBlock textblocksaldo = new TextBlock()
            {
                FontSize = dimensionefont,
                Text = "Saldo",
                HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center

            };

            // This cell has no neighbour on its right, so it is the only heading that draws a
            // right edge; without it the table's right side would be open.
            Border blockbordersaldo = new Border()
            {
                Child = textblocksaldo,
                Background = sfondo,
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 1, 1, 1)
            };

            gridpag.Children.Add(blockbordersaldo);
            Grid.SetColumn(blockbordersaldo, 7);
            Grid.SetRow(blockbordersaldo, 0);
        }
        #endregion

        #region  footer
        /// <summary>
        /// Adds one row at the bottom of the table and frames it with empty cells. The caller
        /// passes riga, which should equal the index of the row this call adds, that is, the number
        /// of rows the grid had before the call. If riga is too high, the Grid puts the cells in
        /// its last row; if it is too low, they overlap a row already in use.
        /// </summary>
        internal static void AddFooterPrimaNotaItem(Windows.UI.Xaml.Controls.Grid gridlotti, int riga, SolidColorBrush colorebold)
        {
            // A Star height makes this row take whatever height is left over after the Auto and
            // fixed rows are measured, so the frame can stretch down the rest of the page area.
            gridlotti.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // Footer cells have no text or background. They only draw lines: left and bottom, with
            // no top, so the boundary with the row above is drawn by that row's cells.
            Border blockborderdata = new Border()
            {
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 0, 0, 1)
            };

            // The cells use the same column indexes as the header, so their vertical lines line up
            // with the heading dividers.
            gridlotti.Children.Add(blockborderdata);
            Grid.SetColumn(blockborderdata, 0);
            Grid.SetRow(blockborderdata, riga);

            Border blockbordercausale = new Border()
            {
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 0, 0, 1)
            };

            gridlotti.Children.Add(blockbordercausale);
            Grid.SetColumn(blockbordercausale, 1);
            Grid.SetRow(blockbordercausale, riga);

            Border blockborderdocumento = new Border()
            {
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 0, 0, 1)
            };

            gridlotti.Children.Add(blockborderdocumento);
            Grid.SetColumn(blockborderdocumento, 2);
            Grid.SetRow(blockborderdocumento, riga);

            Border blockbordermetodo = new Border()
            {
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 0, 0, 1)
            };

            gridlotti.Children.Add(blockbordermetodo);
            Grid.SetColumn(blockbordermetodo, 3);
            Grid.SetRow(blockbordermetodo, riga);

            Border blockborderclientefornitore = new Border()
            {
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 0, 0, 1)
            };

            gridlotti.Children.Add(blockborderclientefornitore);
            Grid.SetColumn(blockborderclientefornitore, 4);
            Grid.SetRow(blockborderclientefornitore, riga);

            Border blockborderdare = new Border()
            {
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 0, 0, 1)
            };

            gridlotti.Children.Add(blockborderdare);
            Grid.SetColumn(blockborderdare, 5);
            Grid.SetRow(blockborderdare, riga);

            Border blockborderavere = new Border()
            {
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 0, 0, 1)
            };

            gridlotti.Children.Add(blockborderavere);
            Grid.SetColumn(blockborderavere, 6);
            Grid.SetRow(blockborderavere, riga);

            // As in the header, only the cell in column 7 draws a right edge, which closes the
            // frame on the right.
            Border blockbordersaldo = new Border()
            {
                BorderBrush = colorebold,
                BorderThickness = new Windows.UI.Xaml.Thickness(1, 0, 1, 1)
            };

            // This cell goes into the same row riga as the other seven, so the row ends with a
            // closed frame.
            gridlotti.Children.Add(blockbordersaldo);
            Grid.SetColumn(blockbordersaldo, 7);
            Grid.SetRow(blockbordersaldo, riga);
        }
        #endregion
    }
}
