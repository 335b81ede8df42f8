/*
 * Builds the product-editing page in code: a grid of labels and inputs bound by path to the
 * binding context, plus checkbox tree views for categories and attributes.
 */
using BrivoTia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrivoTia.Converters;
using WooCommerceNET.WooCommerce.v3;
using Syncfusion.XForms.TreeView;
using Syncfusion.TreeView.Engine;

namespace BrivoTia.Views
{
    public partial class NewProdottoPage : ContentPage
    {
        /// <summary>
        /// Rows 0–6 size to content, row 7 is fixed at 30 and row 8 fills the remaining space for
        /// both trees; SetTreeViewItemTemplates is called after both trees exist.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("cconv", new CurrencyConverter());
            Resources.Add("ivacode", new IVAConverter());

            double labelSmall = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            double entrySmall = Device.GetNamedSize(NamedSize.Small, typeof(Entry));
            double editorMicro = Device.GetNamedSize(NamedSize.Micro, typeof(Editor));
            double pickerSmall = Device.GetNamedSize(NamedSize.Small, typeof(Picker));
            var currencyConverter = (IValueConverter)Resources["cconv"];
            var ivaConverter = (IValueConverter)Resources["ivacode"];

            var grid = new Grid { Padding = new Thickness(15) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            for (int row = 0; row < 7; row++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // First column: identification, descriptions and categories
            grid.Children.Add(CreateLabel("Codice prodotto", labelSmall), 0, 0);
            grid.Children.Add(CreateEntry("Item.Codice", entrySmall), 1, 0);
            grid.Children.Add(CreateLabel("Barcode (opzionale)", labelSmall), 0, 1);
            grid.Children.Add(CreateEntry("Item.Barcode", entrySmall), 1, 1);
            grid.Children.Add(CreateLabel("Nome", labelSmall), 0, 2);
            grid.Children.Add(CreateEntry("Item.Nome", entrySmall), 1, 2);

            grid.Children.Add(CreateLabel("Descrizione", labelSmall), 0, 3);
            var descrizione = new Editor { FontSize = editorMicro, Keyboard = Keyboard.Default };
            descrizione.SetBinding(Editor.TextProperty, "Item.Descrizione");
            grid.Children.Add(descrizione, 1, 3);
            Grid.SetRowSpan(descrizione, 3);

            grid.Children.Add(CreateLabel("Descrizione breve", labelSmall), 0, 6);
            var descrizioneBreve = new Editor { FontSize = editorMicro, Keyboard = Keyboard.Default };
            descrizioneBreve.SetBinding(Editor.TextProperty, "Item.DescrizioneBreve");
            grid.Children.Add(descrizioneBreve, 1, 6);
            Grid.SetRowSpan(descrizioneBreve, 2);

            grid.Children.Add(CreateLabel("Categorie", labelSmall), 0, 8);
            SfTreeViewCat = new SfTreeView();
            SfTreeViewCat.SetBinding(SfTreeView.ItemsSourceProperty, "Categorie");
            SfTreeViewCat.AutoExpandMode = AutoExpandMode.None;
            SfTreeViewCat.ItemTemplateContextType = ItemTemplateContextType.Node;
            SfTreeViewCat.CheckBoxMode = CheckBoxMode.Default;
            SfTreeViewCat.ChildPropertyName = "SubItems";
            SfTreeViewCat.SetBinding(SfTreeView.CheckedItemsProperty, "CheckedItems");
            grid.Children.Add(SfTreeViewCat, 1, 8);

            // Second column: logistics, prices and attributes
            grid.Children.Add(CreateLabel("Peso", labelSmall), 2, 0);
            var peso = new Entry { Keyboard = Keyboard.Default };
            peso.SetBinding(Entry.TextProperty, "Item.Peso");
            grid.Children.Add(peso, 3, 0);

            grid.Children.Add(CreateLabel("Dimensioni (cm)", labelSmall), 2, 1);
            var dimensioni = new StackLayout { Orientation = StackOrientation.Horizontal };
            var larghezza = CreateEntry("Item.Larghezza", entrySmall);
            larghezza.HorizontalOptions = LayoutOptions.FillAndExpand;
            dimensioni.Children.Add(larghezza);
            dimensioni.Children.Add(CreateLabel(" X ", labelSmall));
            var altezza = CreateEntry("Item.Altezza", entrySmall);
            altezza.HorizontalOptions = LayoutOptions.FillAndExpand;
            dimensioni.Children.Add(altezza);
            dimensioni.Children.Add(CreateLabel(" X ", labelSmall));
            var lunghezza = CreateEntry("Item.Lunghezza", entrySmall);
            lunghezza.HorizontalOptions = LayoutOptions.FillAndExpand;
            dimensioni.Children.Add(lunghezza);
            grid.Children.Add(dimensioni, 3, 1);

            grid.Children.Add(CreateLabel("Prezzo listino", labelSmall), 2, 2);
            grid.Children.Add(CreateEntry("Item.Listino", entrySmall, currencyConverter, "{0:c3}"), 3, 2);
            grid.Children.Add(CreateLabel("Prezzo Vendita Negozio", labelSmall), 2, 3);
            grid.Children.Add(CreateEntry("Item.PrezzoNegozio", entrySmall, currencyConverter, "{0:c3}"), 3, 3);
            grid.Children.Add(CreateLabel("Prezzo Vendita E-Com", labelSmall), 2, 4);
            grid.Children.Add(CreateEntry("Item.Prezzo", entrySmall, currencyConverter, "{0:c3}"), 3, 4);

            grid.Children.Add(CreateLabel("Codice iva", labelSmall), 2, 5);
            var codiceIva = new Picker();
            codiceIva.SetBinding(Picker.ItemsSourceProperty, "NomiIVA");
            codiceIva.SetBinding(Picker.SelectedIndexProperty, new Binding("Item.CodiceIVA", converter: ivaConverter));
            codiceIva.FontSize = pickerSmall;
            grid.Children.Add(codiceIva, 3, 5);

            grid.Children.Add(CreateLabel("Marca", labelSmall), 2, 6);
            var marca = new Picker();
            marca.SetBinding(Picker.ItemsSourceProperty, "Brands");
            marca.ItemDisplayBinding = new Binding("Name");
            marca.SetBinding(Picker.SelectedItemProperty, "Item.Brand");
            marca.FontSize = pickerSmall;
            grid.Children.Add(marca, 3, 6);

            grid.Children.Add(CreateLabel("Ordinabile sempre", labelSmall), 2, 7);
            var backOrder = new Switch();
            backOrder.SetBinding(Switch.IsToggledProperty, "Item.BackOrder");
            grid.Children.Add(backOrder, 3, 7);

            grid.Children.Add(CreateLabel("Attributi", labelSmall), 2, 8);
            SfTreeViewAttrib = new SfTreeView();
            SfTreeViewAttrib.SetBinding(SfTreeView.ItemsSourceProperty, "Attributi");
            SfTreeViewAttrib.AutoExpandMode = AutoExpandMode.None;
            SfTreeViewAttrib.ItemTemplateContextType = ItemTemplateContextType.Node;
            SfTreeViewAttrib.CheckBoxMode = CheckBoxMode.Recursive;
            SfTreeViewAttrib.ChildPropertyName = "SubItems";
            SfTreeViewAttrib.SetBinding(SfTreeView.CheckedItemsProperty, "CheckedAttributi");
            grid.Children.Add(SfTreeViewAttrib, 3, 8);
            SetTreeViewItemTemplates();

            Content = grid;
        }

        private static Label CreateLabel(string text, double fontSize)
        {
            return new Label { Text = text, FontSize = fontSize };
        }

        private static Entry CreateEntry(string path, double fontSize, IValueConverter converter = null, string stringFormat = null)
        {
            var entry = new Entry();
            // Price entries pass the currency converter with format {0:c3}; other callers leave
            // both null.
            entry.SetBinding(Entry.TextProperty, new Binding(path, converter: converter, stringFormat: stringFormat));
            entry.FontSize = fontSize;
            entry.Keyboard = Keyboard.Default;
            return entry;
        }
    }
}
