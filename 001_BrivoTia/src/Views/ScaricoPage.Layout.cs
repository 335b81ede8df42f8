using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using BrivoTia.Converters;
using BrivoTia.Models;
using BrivoTia.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivoTia.Views
{
    public partial class ScaricoPage : ContentPage, ICleanUp
    {
        ToolbarItem save;
        NovaReturnEntry entry_fornitore;
        Label forniname;
        NovaReturnEntry barcode_entry;
        Label dettaglio0;
        Label dettaglio1;
        Label dettaglio2;
        Entry prezzo_entry;
        Entry colli_entry;
        Button aggiungi_button;
        Button varie_button;
        ListView LottiListView;

        private void InitializeComponent()
        {
            var intEnumConverter = new IntEnumConverter();
            var clienteConverter = new ClienteConverter();
            var fornitoreConverter = new FornitoreConverter();
            var currencyConverter = new CurrencyConverter();
            Resources = new ResourceDictionary();
            Resources.Add("IntEnum", intEnumConverter);
            Resources.Add("fconv", clienteConverter);
            Resources.Add("foconv", fornitoreConverter);
            Resources.Add("cconv", currencyConverter);

            var smallLabel = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            var smallEntry = Device.GetNamedSize(NamedSize.Small, typeof(Entry));

            save = new ToolbarItem { Text = "Salva" };
            save.Clicked += ToolbarItem_Clicked;
            save.Icon = "save.png";
            ToolbarItems.Add(save);

            var root = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 5,
                Padding = new Thickness(10)
            };

            var testata = new Grid { ColumnSpacing = 15, Padding = new Thickness(5) };
            testata.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            testata.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            testata.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            testata.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            testata.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            testata.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            testata.Children.Add(new Label { Text = "Causale", FontSize = smallLabel }, 0, 0);

            var causalePicker = new Picker();
            causalePicker.SetBinding(Picker.ItemsSourceProperty, "CausaleNomi");
            causalePicker.SetBinding(Picker.SelectedIndexProperty, "Pesata.Causale", converter: intEnumConverter);
            causalePicker.SelectedIndexChanged += Picker_Change;
            testata.Children.Add(causalePicker, 1, 0);

            testata.Children.Add(new Label { Text = "Cliente", FontSize = smallLabel }, 2, 0);

            var fornitoreLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            entry_fornitore = new NovaReturnEntry();
            entry_fornitore.SetBinding(Entry.TextProperty, "Pesata", converter: clienteConverter);
            entry_fornitore.HorizontalOptions = LayoutOptions.FillAndExpand;
            entry_fornitore.FontSize = smallEntry;
            entry_fornitore.OnReturnPressed += entry_fornitore_OnReturnPressed;
            fornitoreLayout.Children.Add(entry_fornitore);
            var cercaFornitore = new Button { Text = "Cerca" };
            cercaFornitore.Clicked += Fornitore_Clicked;
            fornitoreLayout.Children.Add(cercaFornitore);
            testata.Children.Add(fornitoreLayout, 3, 0);

            forniname = new Label { Text = "", FontSize = smallLabel };
            testata.Children.Add(forniname, 3, 1);

            testata.Children.Add(new Label { Text = "Data", FontSize = smallLabel }, 0, 1);

            var dataPicker = new DatePicker { HorizontalOptions = LayoutOptions.Start };
            dataPicker.SetBinding(DatePicker.DateProperty, "Pesata.Data");
            testata.Children.Add(dataPicker, 1, 1);

            root.Children.Add(testata);

            var separatore = new BoxView
            {
                BackgroundColor = (Color)Application.Current.Resources["Accent"],
                HeightRequest = 2
            };
            root.Children.Add(separatore);

            var dettaglio = new Grid { ColumnSpacing = 15, Padding = new Thickness(5) };
            dettaglio.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            dettaglio.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            dettaglio.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            dettaglio.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            dettaglio.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            dettaglio.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            dettaglio.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            dettaglio.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            dettaglio.Children.Add(new Label { Text = "Barcode", FontSize = smallLabel }, 0, 0);

            var barcodeLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            barcode_entry = new NovaReturnEntry
            {
                Text = "",
                FontSize = smallEntry,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(barcode_entry, 1);
            Grid.SetRow(barcode_entry, 0);
            barcode_entry.TextChanged += Barcode_TextChanged;
            barcode_entry.OnReturnPressed += barcode_entry_OnReturnPressed;
            barcodeLayout.Children.Add(barcode_entry);
            var cercaArticolo = new Button { Text = "Cerca" };
            cercaArticolo.Clicked += Magazzino_Clicked;
            Grid.SetColumn(cercaArticolo, 2);
            Grid.SetRow(cercaArticolo, 0);
            barcodeLayout.Children.Add(cercaArticolo);
            dettaglio.Children.Add(barcodeLayout, 1, 0);

            dettaglio.Children.Add(new Label { Text = "Articolo:", FontSize = smallLabel }, 0, 1);

            dettaglio0 = new Label { FontSize = smallLabel };
            dettaglio0.SetBinding(Label.TextProperty, "Item.Lotto.Titolo1");
            dettaglio.Children.Add(dettaglio0, 1, 1);

            dettaglio1 = new Label { FontSize = smallLabel };
            dettaglio1.SetBinding(Label.TextProperty, "Item.Lotto.Titolo2");
            dettaglio.Children.Add(dettaglio1, 1, 2);

            dettaglio2 = new Label { FontSize = smallLabel };
            dettaglio2.SetBinding(Label.TextProperty, "Item.Dettaglio2");
            dettaglio.Children.Add(dettaglio2, 1, 3);

            dettaglio.Children.Add(new Label { Text = "Prezzo", FontSize = smallLabel }, 2, 0);

            prezzo_entry = new Entry { FontSize = smallEntry };
            prezzo_entry.SetBinding(Entry.TextProperty, "Prezzo", converter: currencyConverter, stringFormat: "{0:c}");
            dettaglio.Children.Add(prezzo_entry, 3, 0);

            dettaglio.Children.Add(new Label
            {
                Text = "Pezzi",
                FontSize = smallLabel,
                VerticalOptions = LayoutOptions.Center
            }, 2, 1);

            colli_entry = new Entry
            {
                Text = "1",
                FontSize = smallEntry,
                VerticalOptions = LayoutOptions.Center
            };
            dettaglio.Children.Add(colli_entry, 3, 1);

            var pulsanti = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5)
            };
            aggiungi_button = new Button { Text = "Aggiungi", HorizontalOptions = LayoutOptions.FillAndExpand };
            aggiungi_button.Clicked += Aggiungi_Clicked;
            pulsanti.Children.Add(aggiungi_button);
            varie_button = new Button { Text = "Aggiungi Varie", HorizontalOptions = LayoutOptions.FillAndExpand };
            varie_button.Clicked += Aggiungi_Clicked;
            pulsanti.Children.Add(varie_button);
            dettaglio.Children.Add(pulsanti, 3, 2);

            root.Children.Add(dettaglio);

            LottiListView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true
            };
            LottiListView.SetBinding(ListView.ItemsSourceProperty, "Pesata.Lotti");
            LottiListView.SetBinding(ListView.RefreshCommandProperty, "LoadItemsCommand");
            LottiListView.SetBinding(ListView.IsRefreshingProperty, "IsBusy", BindingMode.OneWay);
            LottiListView.ItemTemplate = new DataTemplate(new LottoCellTemplate { page = this }.LoadDataTemplate);
            LottiListView.ItemSelected += OnItemSelected;
            root.Children.Add(LottiListView);

            Content = root;
        }

        protected override void OnDisappearing()
        {
            // The bar is turned back on for this page whenever it leaves the screen. Any hiding
            // done elsewhere lasts only while the page is visible.
            NavigationPage.SetHasNavigationBar(this, true);
            base.OnDisappearing();
        }

    }
}
