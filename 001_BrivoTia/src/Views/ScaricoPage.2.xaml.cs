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
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScaricoPage : ContentPage, ICleanUp
    {
        Scarico Pesata = new Scarico();

        ToolbarItem save;
        NovaReturnEntry entry_fornitore;
        Label forniname;
        NovaReturnEntry barcode_entry;
        Label dettaglio0;
        Label dettaglio1;
        Label dettaglio2;
        Entry prezzo_entry;
        Entry colli_entry;
        Button tastone;
        Button tastdue;
        ListView LottiListView;

        public ScaricoPage()
        {
            InitializeComponent();
            BindingContext = Vm = new ScaricoViewModel();
            var List = new List<Causale>(Causale.CausaliPredef);
            Pesata.MovimentoSede = Settings.MovimentoSede;
            List.Add(Causale.GetDefault(Pesata.MovimentoSede));
            Pesata.Causale = List.Last(a => a.Id == 1); //Carico da produzione
            CausaleNomi = new List<string>(from a in List select a.Titolo);
            tastone.IsVisible = false;
            tastdue.IsVisible = false;
            if(Settings.Product == "gio")
            {
                tastone.IsVisible = true;
                tastdue.IsVisible = true;
            }
        }

        private void InitializeComponent()
        {
            var intEnumConverter = new IntEnumConverter();
            var clienteConverter = new ClienteConverter();
            var fornitoreConverter = new FornitoreConverter();
            var currencyConverter = new CurrencyConverter();
            var resources = new ResourceDictionary();
            Resources = resources;
            resources.Add("IntEnum", intEnumConverter);
            resources.Add("fconv", clienteConverter);
            resources.Add("foconv", fornitoreConverter);
            resources.Add("cconv", currencyConverter);
            Resources = resources;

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
            tastone = new Button { Text = "Aggiungi", HorizontalOptions = LayoutOptions.FillAndExpand };
            tastone.Clicked += Aggiungi_Clicked;
            pulsanti.Children.Add(tastone);
            tastdue = new Button { Text = "Aggiungi Varie", HorizontalOptions = LayoutOptions.FillAndExpand };
            tastdue.Clicked += Aggiungi_Clicked;
            pulsanti.Children.Add(tastdue);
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
            LottiListView.ItemSelected += OnItemSelected;
            root.Children.Add(LottiListView);

            Content = root;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            NavigationPage.SetHasNavigationBar(this, false);
            if (Vm.Pesate.Count == 0)
                Vm.LoadItemsCommand.Execute(null);
        }

        protected override void OnDisappearing()
        {
            NavigationPage.SetHasNavigationBar(this, true);
            base.OnDisappearing();
        }

        async public void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            if(PageUtil.FornitoreNonValido(Pesata.Anagrafica))
            {
                await Application.Current.MainPage.DisplayAlert("Attenzione",
                    "Il campo Fornitore non è selezionato o non è valido", "OK");
                return;
            }

            PageUtil.AggiornaCaussaleAutisti(Causale);
            PageUtil.AggiornaClienteERiferimento(Pesata);
            if (SourceDoc != null)
            {
                var Fornitore = Pesata.Anagrafica;
                Pesata = SourceDoc;
                Pesata.Anagrafica = Fornitore;
            }

            Pesata.Dirty = true;
            Pesata.TaraPalette = Pesata.QtaPalette * Settings.TaraPalette;
            Pesata.TaraCarrello = Pesata.QtaCarrello * Settings.TaraCarrello;
            foreach (Riga riga in Pesata.Digitate)
                riga.DateFromPicker();
            if (Cliente.IsVisible)
            {
                var Riga = Pesata.Digitate[0];
                if (NovaReturnEntry.IsValidEntry(Riga.Pezzi) &&
                    !await Application.Current.MainPage.DisplayAlert("Conferma Scarico",
                    Riga.Prodotto.Titolo + " non aggiunto, confermi lo scarico?", "Sì", "No"))
                    return;
            }
            foreach (Riga riga in Pesata.Digitate)
            {
                if (riga.Prezzo == null || !riga.PrezzoFromString(riga.Prezzo.ToString()))
                {
                    await Application.Current.MainPage.DisplayAlert("Attenzione", "C'è una riga senza prezzo", "OK");
                    return;
                }
            }
            var comp = SourceDoc != null ? Pesata.PesateReference : new List<Documento>();
            this.IsBusy = true;
            if (await Pesata.Save())
                if (Causale.Id == 4 && Settings.FtConv == 0)
                    await PageUtil.DoCarico(Pesata, comp);
                else
                    await PageUtil.DoConfezionamento(Pesata, comp);
            this.IsBusy = false;
        }

        public void clean()
        {
            if (Settings.UsaRiepilogoLotti)
                foreach (Riga r in Pesata.Digitate)
                    r.RemoveFromIndex(IndexRighe);
        }

        public void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var Documento = ((ListView)sender).SelectedItem as Documento;
            if (Documento == null)
                return;

            ((ListView)sender).SelectedItem = null; //deseleziona
            if (IndexDoc > -1)
            {
                Picker_Update(this, new EventArgs());
                Vm.Pesate[IndexDoc] = Pesata;
                Pesata.UpdateProdotti();
                if (clone)
                    Vm.Pesate[IndexDoc] = Documento;
                else
                {
                    Vm.Pesate.Remove(Documento);
                    Pesata.Digitate.Last().Annotazioni = clone.ToString();
                }
            }
            else
                Vm.Pesate.Remove(Documento);
            SourceDoc = clone ? null : Documento;
            EditPage(clone ? Documento.Clone() : Documento, false);
        }
    }
}
