/*
 * Builds the page's toolbar, header fields, bound lot list and totals row in code.
 */
using BrivoTia.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivoTia.Views {

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NewDocUscitaPage : ContentPage, ICleanUp {
		private void InitializeComponent() {
			var fornitoreConverter = new FornitoreConverter();
			var intEnumConverter = new IntEnumConverter();
			Resources = new ResourceDictionary();
			Resources.Add("foconv", fornitoreConverter);
			Resources.Add("IntEnum", intEnumConverter);

			double smallLabel = Device.GetNamedSize(NamedSize.Small, typeof(Label));
			double mediumLabel = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
			double smallEntry = Device.GetNamedSize(NamedSize.Small, typeof(Entry));

			scontrino = new ToolbarItem { Text = "Scontrino", Icon = "scontrino.png" };
			scontrino.Clicked += ToolbarItem_Clicked;
			ToolbarItems.Add(scontrino);
			print = new ToolbarItem { Text = "Stampa", Icon = "print.png" };
			print.Clicked += ToolbarItem_Clicked;
			ToolbarItems.Add(print);
			save = new ToolbarItem { Text = "Salva", Icon = "save.png" };
			save.Clicked += ToolbarItem_Clicked;
			ToolbarItems.Add(save);

			var root = new StackLayout { Spacing = 5d, Padding = new Thickness(10d) };

			var grid = new Grid { ColumnSpacing = 25d, Padding = new Thickness(4d) };
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			grid.Children.Add(new Label { Text = "Causale", FontSize = smallLabel }, 0, 0);
			var causalePicker = new Picker();
			causalePicker.SetBinding(Picker.ItemsSourceProperty, "CausaleNomi");
			causalePicker.SetBinding(Picker.SelectedIndexProperty, new Binding("Item.Causale", converter: intEnumConverter));
			causalePicker.SelectedIndexChanged += Picker_SelectedIndexChanged;
			grid.Children.Add(causalePicker, 1, 0);

			grid.Children.Add(new Label { Text = "Numero", FontSize = smallLabel }, 0, 1);
			var numeroStack = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };
			var numeroEntry = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, FontSize = smallEntry };
			numeroEntry.SetBinding(Entry.TextProperty, "Item.Numero");
			Grid.SetColumn(numeroEntry, 1);
			Grid.SetRow(numeroEntry, 1);
			numeroStack.Children.Add(numeroEntry);
			var suffissoEntry = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, FontSize = smallEntry };
			suffissoEntry.SetBinding(Entry.TextProperty, "Item.SuffissoNumero");
			Grid.SetColumn(suffissoEntry, 3);
			Grid.SetRow(suffissoEntry, 1);
			numeroStack.Children.Add(suffissoEntry);
			grid.Children.Add(numeroStack, 1, 1);

			grid.Children.Add(new Label { Text = "Data", FontSize = smallLabel }, 0, 2);
			var dataPicker = new DatePicker { HorizontalOptions = LayoutOptions.StartAndExpand };
			dataPicker.SetBinding(DatePicker.DateProperty, "Item.Data");
			grid.Children.Add(dataPicker, 1, 2);

			grid.Children.Add(new Label { Text = "Cliente", FontSize = smallLabel }, 2, 0);
			var clienteStack = new StackLayout { Orientation = StackOrientation.Horizontal };
			entry_fornitore = new Entry { InputTransparent = true, HorizontalOptions = LayoutOptions.FillAndExpand, FontSize = smallEntry };
			entry_fornitore.SetBinding(Entry.TextProperty, new Binding("Item.Cliente.Text", BindingMode.OneWay));
			clienteStack.Children.Add(entry_fornitore);
			infos = new Button { Text = "cerca" };
			infos.Clicked += Cliente_Clicked;
			clienteStack.Children.Add(infos);
			grid.Children.Add(clienteStack, 2, 1);

			var riferimentiLabel = new Label { Text = "Riferimenti", FontSize = smallLabel };
			riferimentiLabel.SetBinding(VisualElement.IsVisibleProperty, "IsNota");
			grid.Children.Add(riferimentiLabel, 0, 3);
			var riferimentiEntry = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, FontSize = smallEntry };
			riferimentiEntry.SetBinding(Entry.TextProperty, "Item.RiferimentiReso");
			riferimentiEntry.SetBinding(VisualElement.IsVisibleProperty, "IsNota");
			grid.Children.Add(riferimentiEntry, 1, 3);

			root.Children.Add(grid);

			LottiListView = new ListView(ListViewCachingStrategy.RecycleElement) {
				VerticalOptions = LayoutOptions.FillAndExpand,
				HasUnevenRows = true,
				IsPullToRefreshEnabled = true
			};
			LottiListView.SetBinding(ListView.ItemsSourceProperty, "Item.LottiOrdinati");
			LottiListView.SetBinding(ListView.RefreshCommandProperty, "LoadItemsCommand");
			LottiListView.SetBinding(ListView.IsRefreshingProperty, new Binding("IsBusy", BindingMode.OneWay));
			LottiListView.ItemSelected += OnItemSelected;
			LottiListView.ItemTemplate = new DataTemplate(LoadLottoTemplate);
			root.Children.Add(LottiListView);

			var accent = (Color)Application.Current.Resources["Accent"];
			root.Children.Add(new BoxView { BackgroundColor = accent, HeightRequest = 2d, HorizontalOptions = LayoutOptions.FillAndExpand });

			var totaliStack = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };

			var noteStack = new StackLayout { Spacing = 5d, Padding = new Thickness(10d), HorizontalOptions = LayoutOptions.FillAndExpand };
			noteStack.Children.Add(new Label { Text = "Note", FontSize = smallLabel });
			var noteEntry = new Entry { FontSize = smallEntry, HorizontalOptions = LayoutOptions.FillAndExpand };
			noteEntry.SetBinding(Entry.TextProperty, "Item.Note");
			noteStack.Children.Add(noteEntry);
			totaliStack.Children.Add(noteStack);

			var scontoStack = new StackLayout { Spacing = 5d, Padding = new Thickness(10d) };
			scontoStack.Children.Add(new Label { Text = "Sconto (%)", FontSize = smallLabel });
			var scontoEntry = new Entry { FontSize = smallEntry, HorizontalOptions = LayoutOptions.FillAndExpand };
			scontoEntry.SetBinding(Entry.TextProperty, "Item.Sconto");
			scontoStack.Children.Add(scontoEntry);
			totaliStack.Children.Add(scontoStack);

			var costiStack = new StackLayout { Spacing = 5d, Padding = new Thickness(10d) };
			costiStack.Children.Add(new Label { Text = "Costi accessori", FontSize = smallLabel });
			var costiEntry = new Entry { FontSize = smallEntry, HorizontalOptions = LayoutOptions.FillAndExpand };
			costiEntry.SetBinding(Entry.TextProperty, "Item.CostiAccessori");
			costiStack.Children.Add(costiEntry);
			totaliStack.Children.Add(costiStack);

			var imponibileStack = new StackLayout { Spacing = 5d, Padding = new Thickness(10d) };
			imponibileStack.Children.Add(new Label { Text = "Imponibile", FontSize = mediumLabel, HorizontalOptions = LayoutOptions.CenterAndExpand });
			imponibileStack.Children.Add(new BoxView { BackgroundColor = accent, HeightRequest = 2d });
			var imponibileLabel = new Label { FontSize = smallLabel, HorizontalOptions = LayoutOptions.CenterAndExpand };
			imponibileLabel.SetBinding(Label.TextProperty, new Binding("Item.Imponibile", stringFormat: "{0:c}"));
			imponibileStack.Children.Add(imponibileLabel);
			totaliStack.Children.Add(imponibileStack);

			var ivaStack = new StackLayout { Spacing = 5d, Padding = new Thickness(10d) };
			ivaStack.Children.Add(new Label { Text = "IVA", FontSize = mediumLabel, HorizontalOptions = LayoutOptions.CenterAndExpand });
			ivaStack.Children.Add(new BoxView { BackgroundColor = accent, HeightRequest = 2d });
			var ivaLabel = new Label { FontSize = smallLabel, HorizontalOptions = LayoutOptions.CenterAndExpand };
			ivaLabel.SetBinding(Label.TextProperty, new Binding("Item.IVA", stringFormat: "{0:c}"));
			ivaStack.Children.Add(ivaLabel);
			totaliStack.Children.Add(ivaStack);

			var totaleStack = new StackLayout { Spacing = 5d, Padding = new Thickness(10d) };
			totaleStack.Children.Add(new Label { Text = "Totale Documento", FontSize = mediumLabel, HorizontalOptions = LayoutOptions.CenterAndExpand });
			totaleStack.Children.Add(new BoxView { BackgroundColor = accent, HeightRequest = 2d });
			var totaleLabel = new Label { FontSize = smallLabel, HorizontalOptions = LayoutOptions.CenterAndExpand };
			totaleLabel.SetBinding(Label.TextProperty, new Binding("Item.Totale", stringFormat: "{0:c}"));
			totaleStack.Children.Add(totaleLabel);
			totaliStack.Children.Add(totaleStack);

			root.Children.Add(totaliStack);

			Content = root;
		}
	}
}
