/*
 * Builds in code the cell that ScaricoPage's list shows for each item: an accent-coloured
 * separator above a grid of bound labels with edit and delete buttons. LoadDataTemplate takes the
 * accent colour from the page's resources and wires both buttons to the page's own handlers, so
 * the page field must be set before it runs. CreateLabel gives each label its binding, style and
 * font size.
 */
namespace BrivoTia.Views {
    using Xamarin.Forms;
    
    
    public partial class ScaricoPage : Xamarin.Forms.ContentPage {
        
        /// <summary>
        /// The page field links each cell back to its owning page for resources and click handlers.
        /// </summary>
        private sealed class LottoCellTemplate {

            internal ScaricoPage page;
            
            /// <summary>
            /// Each call builds a fresh ViewCell with its own controls and handler subscriptions.
            /// </summary>
            internal object LoadDataTemplate() {
                object accent;
                // The page's own resources come first; the application's are used only when the
                // page has no "Accent" entry, and the value must cast to Color.
                if (!page.Resources.TryGetValue("Accent", out accent))
                    accent = Application.Current.Resources["Accent"];

                var separator = new BoxView {
                    BackgroundColor = (Color)accent,
                    HeightRequest = 2.0
                };

                var grid = new Grid {
                    Padding = new Thickness(10)
                };
                // The first column takes two shares of the leftover width and the third column one
                // share, so 300 units left after the fixed and Auto columns split as 200 and 100.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var titolo1Label = CreateLabel("Titolo1", LineBreakMode.WordWrap, "ListItemTextStyle");
                grid.Children.Add(titolo1Label, 0, 0);

                var titolo2Label = CreateLabel("Titolo2", LineBreakMode.NoWrap, "ListItemDetailTextStyle");
                grid.Children.Add(titolo2Label, 0, 1);

                var dettaglio1Label = CreateLabel("Dettaglio1", LineBreakMode.NoWrap, "ListItemTextStyle");
                grid.Children.Add(dettaglio1Label, 1, 0);

                var dettaglio2Label = CreateLabel("Dettaglio2", LineBreakMode.NoWrap, "ListItemDetailTextStyle");
                grid.Children.Add(dettaglio2Label, 1, 1);

                var costi1Label = CreateLabel("Costi1", LineBreakMode.NoWrap, "ListItemTextStyle");
                // This local binding takes precedence over any text colour set by the style, so
                // each item can colour its Costi1 text.
                costi1Label.SetBinding(Label.TextColorProperty, "TextColor");
                grid.Children.Add(costi1Label, 2, 0);

                var costi2Label = CreateLabel("Costi2", LineBreakMode.NoWrap, "ListItemDetailTextStyle");
                grid.Children.Add(costi2Label, 2, 1);

                var editButton = new Button {
                    Image = "edit.png"
                };
                // Every cell uses the same page handler, so the handler has to tell cells apart
                // through the sender.
                editButton.Clicked += page.Button_Clicked;
                Grid.SetColumn(editButton, 3);
                Grid.SetRow(editButton, 0);
                Grid.SetRowSpan(editButton, 3);
                grid.Children.Add(editButton);

                var deleteButton = new Button {
                    Image = "delete.png"
                };
                deleteButton.Clicked += page.Cancella_Clicked;
                Grid.SetColumn(deleteButton, 4);
                Grid.SetRow(deleteButton, 0);
                Grid.SetRowSpan(deleteButton, 3);
                grid.Children.Add(deleteButton);

                var stackLayout = new StackLayout();
                stackLayout.Children.Add(separator);
                stackLayout.Children.Add(grid);

                return new ViewCell {
                    View = stackLayout
                };
            }
            
            private static Label CreateLabel(string path, LineBreakMode lineBreakMode, string styleKey) {
                var label = new Label {
                    LineBreakMode = lineBreakMode
                };
                label.SetBinding(Label.TextProperty, path);
                // A dynamic resource follows later changes to the style; the font size set
                // afterwards is a local value and overrides any size in the style.
                label.SetDynamicResource(VisualElement.StyleProperty, styleKey);
                label.FontSize = 13.0;
                return label;
            }
        }
    }
}
