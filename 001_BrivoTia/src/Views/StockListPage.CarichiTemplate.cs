namespace BrivoTia.Views {
    using Xamarin.Forms;

    public partial class StockListPage : ContentPage {

        /// <summary>
        /// Builds one list row as a single-row grid of six columns, wrapped in a ViewCell so it can
        /// serve as a list row template. Bindings resolve against each row's binding context.
        /// </summary>
        private ViewCell CreateStockRowCell() {
            Grid grid = new Grid();
            grid.Padding = new Thickness(4);
            // Only the first column is star-sized; it takes whatever width remains after the fixed
            // 80+40+80+60+60 = 320 units, so on a 360-wide row it gets 32 minus the 8 units of
            // padding.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            // Auto height lets the row grow when the first label wraps.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Label label1 = new Label();
            label1.SetBinding(Label.TextProperty, new Binding("DataFornitore"));
            // Word wrap here is the only way long dates fit the flexible column; the other labels
            // never wrap and get clipped instead.
            label1.LineBreakMode = LineBreakMode.WordWrap;
            Grid.SetColumn(label1, 0);
            Grid.SetRow(label1, 0);
            grid.Children.Add(label1);

            Label label2 = new Label();
            label2.SetBinding(Label.TextProperty, new Binding("Lotto.Quanto"));
            label2.LineBreakMode = LineBreakMode.NoWrap;
            Grid.SetColumn(label2, 1);
            Grid.SetRow(label2, 0);
            label2.HorizontalTextAlignment = TextAlignment.Center;
            grid.Children.Add(label2);

            Label label3 = new Label();
            label3.SetBinding(Label.TextProperty, new Binding("Lotto.Colli"));
            label3.LineBreakMode = LineBreakMode.NoWrap;
            Grid.SetColumn(label3, 2);
            Grid.SetRow(label3, 0);
            label3.HorizontalTextAlignment = TextAlignment.Center;
            grid.Children.Add(label3);

            Label label4 = new Label();
            // The currency format applies only when the bound value is numeric; otherwise the text
            // shows unformatted.
            label4.SetBinding(Label.TextProperty, new Binding("Variante", stringFormat: "{0:c}"));
            label4.LineBreakMode = LineBreakMode.NoWrap;
            Grid.SetColumn(label4, 3);
            Grid.SetRow(label4, 0);
            label4.HorizontalTextAlignment = TextAlignment.Center;
            grid.Children.Add(label4);

            Label label5 = new Label();
            // No format string, so the lot cost shows in its default string form, unlike the price
            // column.
            label5.SetBinding(Label.TextProperty, new Binding("CostoLotto"));
            label5.LineBreakMode = LineBreakMode.NoWrap;
            Grid.SetColumn(label5, 4);
            Grid.SetRow(label5, 0);
            label5.HorizontalTextAlignment = TextAlignment.End;
            grid.Children.Add(label5);

            Label label6 = new Label();
            label6.SetBinding(Label.TextProperty, new Binding("Lotto.PrezzoConsigliato", stringFormat: "{0:c}"));
            label6.LineBreakMode = LineBreakMode.NoWrap;
            Grid.SetColumn(label6, 5);
            Grid.SetRow(label6, 0);
            label6.HorizontalTextAlignment = TextAlignment.End;
            grid.Children.Add(label6);

            ViewCell viewcell1 = new ViewCell();
            viewcell1.View = grid;
            return viewcell1;
        }
    }
}
