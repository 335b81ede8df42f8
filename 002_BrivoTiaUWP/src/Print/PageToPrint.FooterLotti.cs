/*
 * Appends one footer row to a print grid and outlines every cell in that row with a Border painted
 * in the given brush. Each Border draws its left and bottom edges, and the last cell also draws
 * its right edge, so the row is closed on three sides with no top line. The grid's column count
 * chooses the layout: more than seven column definitions gives fourteen cells (columns 0–13),
 * otherwise seven cells (columns 0–6). The method only draws outlines and puts no content in the
 * cells.
 */
using BrivoTia;
using BrivoTia.UWP.Print;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Printing;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace BrivoTia.UWP.Print
{
    public sealed partial class PageToPrint : Page
    {
        /// <summary>
        /// Grid.SetRow uses riga, while the RowDefinition is always appended at the end, so the
        /// caller's riga must be the index that the new row receives. For example, a grid with five
        /// rows passes 5.
        /// </summary>
        internal static void AddFooterLotti(Grid gridlotti, int riga, SolidColorBrush colorebold)
        {
            // Star height makes this row share the grid's leftover height with any other star
            // rows.
            gridlotti.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // Thickness runs left, top, right, bottom, so (1,0,0,1) draws only left and bottom
            // lines. Each cell's left line serves as the divider from its neighbour, so no divider
            // is drawn twice.
            Border elemento = new Border { BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 1) };
            gridlotti.Children.Add(elemento);
            Grid.SetColumn(elemento, 0);
            Grid.SetRow(elemento, riga);
            elemento = new Border { BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 1) };
            gridlotti.Children.Add(elemento);
            Grid.SetColumn(elemento, 1);
            Grid.SetRow(elemento, riga);
            elemento = new Border { BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 1) };
            gridlotti.Children.Add(elemento);
            Grid.SetColumn(elemento, 2);
            Grid.SetRow(elemento, riga);
            elemento = new Border { BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 1) };
            gridlotti.Children.Add(elemento);
            Grid.SetColumn(elemento, 3);
            Grid.SetRow(elemento, riga);
            elemento = new Border { BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 1) };
            gridlotti.Children.Add(elemento);
            Grid.SetColumn(elemento, 4);
            Grid.SetRow(elemento, riga);
            elemento = new Border { BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 1) };
            gridlotti.Children.Add(elemento);
            Grid.SetColumn(elemento, 5);
            Grid.SetRow(elemento, riga);
            // A grid with fourteen column definitions takes this branch and gets cells 0–13. A
            // grid with seven column definitions goes to the else branch and gets cells 0–6.
            if (gridlotti.ColumnDefinitions.Count > 7)
            {
                elemento = new Border { BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 1) };
                gridlotti.Children.Add(elemento);
                Grid.SetColumn(elemento, 6);
                Grid.SetRow(elemento, riga);
                elemento = new Border { BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 1) };
                gridlotti.Children.Add(elemento);
                Grid.SetColumn(elemento, 7);
                Grid.SetRow(elemento, riga);
                elemento = new Border { BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 1) };
                gridlotti.Children.Add(elemento);
                Grid.SetColumn(elemento, 8);
                Grid.SetRow(elemento, riga);
                elemento = new Border { BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 1) };
                gridlotti.Children.Add(elemento);
                Grid.SetColumn(elemento, 9);
                Grid.SetRow(elemento, riga);
                elemento = new Border { BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 1) };
                gridlotti.Children.Add(elemento);
                Grid.SetColumn(elemento, 10);
                Grid.SetRow(elemento, riga);
                elemento = new Border { BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 1) };
                gridlotti.Children.Add(elemento);
                Grid.SetColumn(elemento, 11);
                Grid.SetRow(elemento, riga);
                elemento = new Border { BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 1) };
                gridlotti.Children.Add(elemento);
                Grid.SetColumn(elemento, 12);
                Grid.SetRow(elemento, riga);
                // The final cell of the wide layout switches to (1,0,1,1) and adds the right edge
                // that closes the row.
                elemento = new Border { BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 1, 1) };
                gridlotti.Children.Add(elemento);
                Grid.SetColumn(elemento, 13);
                Grid.SetRow(elemento, riga);
            }
            else
            {
                // In the narrow layout, column 6 is the last cell, so it carries the closing right
                // edge.
                elemento = new Border { BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 1, 1) };
                gridlotti.Children.Add(elemento);
                Grid.SetColumn(elemento, 6);
                Grid.SetRow(elemento, riga);
            }
        }
    }
}
