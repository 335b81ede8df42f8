/*
 * Builds the row layout for a stock list: a single-row grid of six columns, each holding a label
 * whose text comes from data binding against the cell's BindingContext. Every label is created,
 * bound, placed by column and added to the grid in the same way, and the grid becomes the cell's
 * view.
 */
namespace BrivoTia.Views {
    using Xamarin.Forms;

    public partial class StockListPage : ContentPage {

        /// <summary>
        /// Each call returns a new cell with its own grid and labels, so no view instance is shared
        /// between rows.
        /// </summary>
        private ViewCell CreateStockRowCell() {
            Grid grid = new Grid();
            grid.Padding = new Thickness(4);
            // Column 0 takes whatever width the five fixed columns leave (80+40+80+60+60 = 320
            // units); on a 400-wide row it gets 80.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            // Auto height lets the row grow when the wrapping first label needs several lines.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Label dataFornitore = new Label();
            dataFornitore.SetBinding(Label.TextProperty, new Binding("DataFornitore"));
            // Only this column wraps; the NoWrap labels stay on one line and can be clipped by
            // their fixed widths.
            dataFornitore.LineBreakMode = LineBreakMode.WordWrap;
            Grid.SetColumn(dataFornitore, 0);
            Grid.SetRow(dataFornitore, 0);
            grid.Children.Add(dataFornitore);

            Label quanto = new Label();
            // The dotted path reads Quanto from the item's Lotto object rather than from the item
            // itself.
            quanto.SetBinding(Label.TextProperty, new Binding("Lotto.Quanto"));
            quanto.LineBreakMode = LineBreakMode.NoWrap;
            Grid.SetColumn(quanto, 1);
            Grid.SetRow(quanto, 0);
            quanto.HorizontalTextAlignment = TextAlignment.Center;
            grid.Children.Add(quanto);

            Label colli = new Label();
            colli.SetBinding(Label.TextProperty, new Binding("Lotto.Colli"));
            colli.LineBreakMode = LineBreakMode.NoWrap;
            Grid.SetColumn(colli, 2);
            Grid.SetRow(colli, 0);
            colli.HorizontalTextAlignment = TextAlignment.Center;
            grid.Children.Add(colli);

            Label variante = new Label();
            // The "c" format renders the value as currency in the current culture, so 12.5 shows
            // as "$12.50" under en-US.
            variante.SetBinding(Label.TextProperty, new Binding("Variante", stringFormat: "{0:c}"));
            variante.LineBreakMode = LineBreakMode.NoWrap;
            Grid.SetColumn(variante, 3);
            Grid.SetRow(variante, 0);
            variante.HorizontalTextAlignment = TextAlignment.Center;
            grid.Children.Add(variante);

            Label costoLotto = new Label();
            // No format string is given here, so the value's own string form is shown.
            costoLotto.SetBinding(Label.TextProperty, new Binding("CostoLotto"));
            costoLotto.LineBreakMode = LineBreakMode.NoWrap;
            Grid.SetColumn(costoLotto, 4);
            Grid.SetRow(costoLotto, 0);
            // End alignment keeps the amounts in this column lined up on their right edge.
            costoLotto.HorizontalTextAlignment = TextAlignment.End;
            grid.Children.Add(costoLotto);

            Label prezzoConsigliato = new Label();
            prezzoConsigliato.SetBinding(Label.TextProperty, new Binding("Lotto.PrezzoConsigliato", stringFormat: "{0:c}"));
            prezzoConsigliato.LineBreakMode = LineBreakMode.NoWrap;
            Grid.SetColumn(prezzoConsigliato, 5);
            Grid.SetRow(prezzoConsigliato, 0);
            prezzoConsigliato.HorizontalTextAlignment = TextAlignment.End;
            grid.Children.Add(prezzoConsigliato);

            return new ViewCell { View = grid };
        }
    }
}
