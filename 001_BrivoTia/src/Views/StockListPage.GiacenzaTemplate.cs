/*
 * Defines how each row of the stock list looks: a five-column grid of labels showing the variety,
 * quantity, price, packages and suggested price of the bound item. Etichetta builds each label and
 * ties its text to one item property.
 */
using BrivoTia.Models;
using BrivoTia.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivoTia.Views
{
    public partial class StockListPage : ContentPage
    {
        /// <summary>
        /// The stock list's rows: one per variation, with remaining pieces and prices.
        /// </summary>
        void LoadGiacenzaTemplate()
        {
            // The factory runs once for each cell the list creates, so every row gets its own grid
            // and labels.
            GiacenzaListView.ItemTemplate = new DataTemplate(() =>
            {
                // The first column is a fixed 80 units wide and the other four share the rest
                // equally.
                Grid grid = new Grid
                {
                    Padding = new Thickness(4),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(80) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength (1, GridUnitType.Auto) }
                    },
                };

                grid.Children.Add(Etichetta(new Binding("Varieta")), 0, 0);
                // With "0;;#" a nonzero value shows rounded to a whole number (12.6 becomes "13")
                // and zero shows as empty text.
                grid.Children.Add(Etichetta(new Binding("Quanto", stringFormat: "{0:0;;#}")), 1, 0);
                // Formats as currency in the current culture.
                grid.Children.Add(Etichetta(new Binding("Prezzo", stringFormat: "{0:c}")), 2, 0);
                grid.Children.Add(Etichetta(new Binding("Colli", stringFormat: "{0:0;;#}")), 3, 0);
                grid.Children.Add(Etichetta(new Binding("PrezzoConsigliato", stringFormat: "{0:c}")), 4, 0);


                return new ViewCell
                {
                    View = new StackLayout
                    {
                        Children = {
                        grid
                    }
                    }
                };
            });
        }

        /// <summary>
        /// The binding resolves against the cell's bound item.
        /// </summary>
        static Label Etichetta(Binding testo)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, testo);
            return label;
        }
    }

}
