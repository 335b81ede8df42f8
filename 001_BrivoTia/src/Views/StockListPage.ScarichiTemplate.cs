/*
 * Builds the row template for a Xamarin.Forms list. Each row is a five-column grid of labels
 * showing the item's DataString, Pezzi, Causale, Prezzo and Taglia properties, with a one-unit
 * light gray line underneath. The labels take their text from the row item through bindings, so
 * the template holds no item data of its own.
 */
using BrivoTia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivoTia.Views
{
    public partial class StockListPage : ContentPage
    {
        /// <summary>
        /// The unload list's rows: date, pieces, cause, price and size.
        /// </summary>
        DataTemplate LoadScarichiTemplate()
        {





            #region DataTemplate

            // The list calls this factory each time it needs a new cell, so every cell gets its
            // own views. The bindings then resolve against whichever item the list assigns to that
            // cell.
            return new DataTemplate(() =>
                {
                    //Create Columns
                    #region columns

                    var columns = new Grid { Padding = 4 };
                    // Five equal star columns each take a fifth of the width, whatever the text
                    // length. The NoWrap labels keep long values on one line instead of wrapping.
                    columns.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    columns.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    columns.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    columns.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    columns.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    // A single Auto row makes the grid as tall as its tallest label.
                    columns.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    #endregion

                    var data = new Label { LineBreakMode = LineBreakMode.NoWrap, };
                    data.SetBinding(Label.TextProperty, new Binding("DataString"));
                    // Each label sets its Grid column and row before it is added. Column indexes
                    // must stay within 0 to 4 to match the five definitions above.
                    data.SetValue(Grid.ColumnProperty, 0);
                    data.SetValue(Grid.RowProperty, 0);
                    data.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Center);
                    columns.Children.Add(data);


                    var pezzi = new Label { LineBreakMode = LineBreakMode.NoWrap };
                    // "{0:n0}" prints the number with group separators and no decimals, so 1234
                    // shows as "1,234" under an en-US culture.
                    pezzi.SetBinding(Label.TextProperty, new Binding("Pezzi", stringFormat: "{0:n0}"));
                    pezzi.SetValue(Grid.ColumnProperty, 1);
                    pezzi.SetValue(Grid.RowProperty, 0);
                    pezzi.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Center);
                    columns.Children.Add(pezzi);


                    var causale = new Label { LineBreakMode = LineBreakMode.NoWrap };
                    causale.SetBinding(Label.TextProperty, new Binding("Causale"));
                    causale.SetValue(Grid.ColumnProperty, 2);
                    causale.SetValue(Grid.RowProperty, 0);
                    causale.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Center);
                    columns.Children.Add(causale);


                    var importo = new Label { LineBreakMode = LineBreakMode.NoWrap };
                    // "{0:c}" uses the current culture's currency format, and the leading space is
                    // part of the output. For example, 12.5 becomes " $12.50" under en-US. End
                    // alignment lines the amounts up on the right.
                    importo.SetBinding(Label.TextProperty, new Binding("Prezzo", stringFormat: " {0:c}"));
                    importo.SetValue(Grid.ColumnProperty, 3);
                    importo.SetValue(Grid.RowProperty, 0);
                    importo.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.End);
                    columns.Children.Add(importo);


                    var taglia = new Label { LineBreakMode = LineBreakMode.NoWrap };
                    taglia.SetBinding(Label.TextProperty, new Binding("Taglia"));
                    taglia.SetValue(Grid.ColumnProperty, 4);
                    taglia.SetValue(Grid.RowProperty, 0);
                    taglia.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Center);
                    columns.Children.Add(taglia);



                    // The StackLayout places the grid above the divider line.
                    var stackLayout = new StackLayout();
                    stackLayout.Children.Add(columns);

                    //linea di divisione
                    stackLayout.Children.Add(new BoxView { BackgroundColor = Color.LightGray, HeightRequest = 1 });



                    // ViewCell wraps the layout so it can be used as a list cell.
                    return new ViewCell { View = stackLayout };
                });


            #endregion
        }
    }
}
