/*
 * Builds the row template for a list of lots: each cell is a thin accent-colored separator above a
 * three-column, two-row grid of labels bound to properties of the row's item. The columns pair a
 * title, a detail and a cost value, with the first row styled as list-item text and the second as
 * detail text.
 */
using Xamarin.Forms;
namespace BrivoTia.Views
{
    public partial class NewDocUscitaPage : ContentPage, ICleanUp

    {
        ToolbarItem scontrino;
        ToolbarItem print;
        ToolbarItem save;
        Entry entry_fornitore;
        Button infos;
        ListView LottiListView;

        /// <summary>
        /// Returns a new cell on each call, so it can serve as the factory for a ListView item
        /// template; the bindings name no source and resolve against whichever item becomes the
        /// cell's BindingContext.
        /// </summary>
        private ViewCell LoadLottoTemplate()
        {
  var grid = new Grid();
                grid.Padding =  10;

                // This is the only label allowed to wrap, and the rows are Auto-sized, so a long
                // Titolo1 can make the first row taller while the other labels stay on one line.
                var titleLabel = new Label
                {
                 
                    LineBreakMode =  LineBreakMode.WordWrap
                };
                titleLabel.SetBinding(Label.TextProperty, new Binding("Titolo1"));
                titleLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");
                // A locally set size takes precedence over the style applied just above, so every
                // label here renders at 13 whatever size the style specifies.
                titleLabel.FontSize =  13;
                grid.Children.Add(titleLabel, 0, 0);

                var title2Label = new Label
                {
                  
                    LineBreakMode =  LineBreakMode.NoWrap
                };
                title2Label.SetBinding(Label.TextProperty, new Binding("Titolo2"));
                title2Label.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                title2Label.FontSize =  13;
                grid.Children.Add(title2Label, 0, 1);
                var	detailLabel = new Label
                {
                   
                  
                    LineBreakMode = LineBreakMode.NoWrap
                };
                detailLabel.SetBinding(Label.TextProperty, new Binding("Dettaglio1"));
                detailLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");
                detailLabel.FontSize =  13;
                grid.Children.Add(detailLabel, 1, 0);
                
                var	detail2Label = new Label
                {
                  
                    LineBreakMode = LineBreakMode.NoWrap
                };

                detail2Label.SetBinding(Label.TextProperty, new Binding("Dettaglio2"));
                detail2Label.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                detail2Label.FontSize =13;
                grid.Children.Add(detail2Label, 1, 1);

                var costi1Label = new Label
                {
                    LineBreakMode =  LineBreakMode.NoWrap
                };
                costi1Label.SetBinding(Label.TextProperty, new Binding("Costi1"));

                // Only the first cost label takes its color from the item, so the item's TextColor
                // must hold a Color for the value to appear tinted.
                costi1Label.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
                costi1Label.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");
                costi1Label.FontSize =  13;
                grid.Children.Add(costi1Label, 2, 0);

                var	costi2Label = new Label
                {
                    LineBreakMode = LineBreakMode.NoWrap
                };
                costi2Label.SetBinding(Label.TextProperty, new Binding("Costi2"));
                costi2Label.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                costi2Label.FontSize =  13;
                grid.Children.Add(costi2Label, 2, 1);
var view = new StackLayout();
                var viewCell = new ViewCell
                {
                    View = view
                };
                var boxView = new BoxView();
                // The resource is read and cast directly, so the application resources must define
                // Accent as a Color before any cell is built.
                boxView.BackgroundColor =  (Color)Application.Current.Resources["Accent"];
                boxView.HeightRequest =  2;
                view.Children.Add(boxView);

                // The fixed 150 column is taken first and the remainder is split 2 to 1; for
                // instance, 300 left over gives 200 to titles and 100 to costs.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width =  new GridLength(2, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width =  new GridLength(150) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width =  GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition {Height =  GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition {Height =  GridLength.Auto });

                // The grid is added after the separator, so the line sits above each row's
                // content.
                view.Children.Add(grid);

                return viewCell;
            
        }
    }
}
