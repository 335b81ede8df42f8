/*
 * Builds detached XAML visuals for printing: a product lot label and a document header, each
 * returned as a Grid for the caller to place in its own print layout. GetEtichetta stacks the logo
 * and company details read from the app settings, a coloured rule, the lot barcode, a second rule
 * and the product attributes in five fixed-height rows. GetIntestazione puts a hidden logo, a
 * coloured vertical bar and the supplier details from the document side by side in one row. Both
 * methods create a throwaway PageToPrint only to resolve the logo path against its BaseUri. They
 * therefore build XAML objects and must run on the UI thread.
 */
using BrivoTia.Models;
using BrivoTia.Models.Documenti;
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;

namespace BrivoTia.UWP.Print
{
    public sealed partial class PageToPrint : Page
    {
        public RichTextBlock TextContentBlock { get; set; }

        public PageToPrint()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Fixed row heights 50, 5, 30, 5 and 90 give a label 180 px tall. With MaxWidth 318 and
        /// star columns 1:3, the left column gets at most 318/4 = 79.5 px and the right column
        /// 238.5 px.
        /// </summary>
        internal static Grid GetEtichetta(Lotto lotto, Brush colorebold)
        {
            Grid layoutRoot = new Grid();
            layoutRoot.MaxWidth = 318;
            layoutRoot.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            layoutRoot.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            layoutRoot.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Pixel) });
            layoutRoot.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5, GridUnitType.Pixel) });
            layoutRoot.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30, GridUnitType.Pixel) });
            layoutRoot.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5, GridUnitType.Pixel) });
            layoutRoot.RowDefinitions.Add(new RowDefinition { Height = new GridLength(90, GridUnitType.Pixel) });

            // The relative name "logo_azienda.png" is resolved against the base URI of a new
            // PageToPrint. Each call runs that page's InitializeComponent just to obtain the URI.
            var immagineLogo = new BitmapImage(new Uri(new PageToPrint().BaseUri, "logo_azienda.png"));
            var logo = new Image()
            {
                VerticalAlignment = VerticalAlignment.Center,
                Source = immagineLogo,
                Margin = new Thickness(10, 0, 0, 0),
            };
            logo.MaxHeight = 50;

            // If no "AZIENDA" setting is found, fornitore is null. The null-conditional access
            // then leaves the first run's text null and reduces the second run's text to just
            // "\r".
            var fornitore = AppManager.Impostazioni.GetImpostazione<Fornitore>("AZIENDA");
            Run tb1 = new Run() { FontSize = 12, Text = fornitore?.Dettaglio1 };
            // A "\r" at the start of a run's text breaks the line inside the single paragraph. The
            // rest of the file uses the same trick to stack label and value lines.
            Run tb2 = new Run() { FontSize = 8, Text = "\r" + fornitore?.Dettaglio2 };
            Paragraph paragrafo = new Paragraph { Margin = new Thickness(20, 0, 0, 0) };
            paragrafo.Inlines.Add(tb1);
            paragrafo.Inlines.Add(tb2);

            RichTextBlock richTextBlock = new RichTextBlock() { HorizontalTextAlignment = TextAlignment.Center };
            richTextBlock.Blocks.Add(paragrafo);
            layoutRoot.Children.Add(richTextBlock);
            // Grid.SetRow and Grid.SetColumn set attached properties, so calling them after
            // Children.Add still places the element correctly.
            Grid.SetRow(richTextBlock, 0);
            Grid.SetColumn(richTextBlock, 1);
            layoutRoot.Children.Add(logo);
            Grid.SetRow(logo, 0);
            Grid.SetColumn(logo, 0);

            // A 2 px bar centred vertically in the 5 px row 1, spanning both columns, separates
            // the header from the lot line.
            Border border1 = new Border();
            border1.Background = colorebold;
            border1.Height = 2;
            border1.HorizontalAlignment = HorizontalAlignment.Stretch;
            layoutRoot.Children.Add(border1);
            Grid.SetRow(border1, 1);
            Grid.SetColumn(border1, 0);
            Grid.SetColumnSpan(border1, 2);

            tb1 = new Run() { FontSize = 8, Text = "Lotto:\r" };
            // string.Format with "{0}" turns a null BarCode into an empty string instead of
            // failing. The lotto argument itself is dereferenced directly, so it must not be null.
            tb2 = new Run() { FontSize = 10, Text = string.Format("{0}", lotto.BarCode), FontWeight = FontWeights.Bold };
            paragrafo = new Paragraph { Margin = new Thickness(20, 0, 0, 0) };
            paragrafo.Inlines.Add(tb1);
            paragrafo.Inlines.Add(tb2);

            richTextBlock = new RichTextBlock();
            richTextBlock.Blocks.Add(paragrafo);
            layoutRoot.Children.Add(richTextBlock);
            Grid.SetRow(richTextBlock, 2);
            Grid.SetColumn(richTextBlock, 0);

            Image flag1 = new Image();
            flag1.Height = 30;
            flag1.Stretch = Stretch.UniformToFill;
            // The second 2 px separator sits in row 3, between the lot barcode and the product
            // details.
            Border border2 = new Border();
            border2.Background = colorebold;
            border2.Height = 2;
            border2.HorizontalAlignment = HorizontalAlignment.Stretch;
            layoutRoot.Children.Add(border2);
            Grid.SetRow(border2, 3);
            Grid.SetColumn(border2, 0);
            Grid.SetColumnSpan(border2, 2);

            // Captions are 8 pt and values 12 pt. Every caption after the first begins with "\r",
            // so each caption and value pair gets its own line within the one paragraph.
            tb1 = new Run() { FontSize = 8, Text = "Prodotto:  " };
            tb2 = new Run() { FontSize = 12, Text = string.Format("{0}", lotto.Descrizione) };
            var tb3 = new Run() { FontSize = 8, Text = "\rVarietà:  " };
            var tb4 = new Run() { FontSize = 12, Text = string.Format("{0}", lotto.Varieta) };
            var tb5 = new Run() { FontSize = 8, Text = "\rPro.Orig.  :" };
            var tb6 = new Run() { FontSize = 12, Text = string.Format("{0}", lotto.Origine) };
            var tb7 = new Run() { FontSize = 8, Text = "\rCalibro:  " };
            var tb8 = new Run() { FontSize = 12, Text = string.Format("{0}", lotto.Calibro) };
            var tb9 = new Run() { FontSize = 8, Text = "\rCategoria  :" };
            var tb10 = new Run() { FontSize = 12, Text = string.Format("{0}", lotto.Categoria) };
            paragrafo = new Paragraph { Margin = new Thickness(20, 0, 0, 0) };
            paragrafo.Inlines.Add(tb1);
            paragrafo.Inlines.Add(tb2);
            paragrafo.Inlines.Add(tb3);
            paragrafo.Inlines.Add(tb4);
            paragrafo.Inlines.Add(tb5);
            paragrafo.Inlines.Add(tb6);
            paragrafo.Inlines.Add(tb7);
            paragrafo.Inlines.Add(tb8);
            paragrafo.Inlines.Add(tb9);
            paragrafo.Inlines.Add(tb10);
            richTextBlock = new RichTextBlock();
            richTextBlock.Blocks.Add(paragrafo);
            layoutRoot.Children.Add(richTextBlock);
            Grid.SetRow(richTextBlock, 4);
            Grid.SetColumn(richTextBlock, 0);
            // The details block spans both columns, so it uses the full label width in the 90 px
            // bottom row.
            Grid.SetColumnSpan(richTextBlock, 2);
            return layoutRoot;
        }

        /// <summary>
        /// Columns are 3*, 3 px and 4*. The fixed bar is taken out first and the rest is split 3:7,
        /// so a 703 px wide header gives 300 px, 3 px and 400 px. The Auto row grows with the text
        /// but is never shorter than 125 px.
        /// </summary>
        internal static Grid GetIntestazione(DocumentoBase doc, Brush colorebold)
        {
            Grid layoutRoot = new Grid();
            layoutRoot.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            layoutRoot.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Pixel) });
            layoutRoot.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
            layoutRoot.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto), MinHeight = 125 });

            var immagineLogo = new BitmapImage(new Uri(new PageToPrint().BaseUri, "logo_azienda.png"));
            var logo = new Image()
            {
                VerticalAlignment = VerticalAlignment.Top,
                Source = immagineLogo,
            };
            logo.MaxHeight = 120;
            // The logo is loaded but Collapsed, so column 0 stays blank while still taking its 3*
            // share of the width.
            logo.Visibility = Visibility.Collapsed;
            Paragraph paragrafo = new Paragraph { Margin = new Thickness(20, 0, 0, 0) };
            // doc and doc.Fornitore are dereferenced without checks, so both must be non-null.
            // Null string members simply format as empty text.
            Run tb1 = new Run() { FontSize = 16, Text = doc.Fornitore.Text };
            Run tb2 = new Run() { FontSize = 10, Text = "\r" + doc.Fornitore.Indirizzo };
            // This run continues the address line with ", CAP City (Province) - Country", then
            // ends it with "\r". The next run therefore starts on a new line.
            Run tb3 = new Run() { FontSize = 10, Text = string.Format(", {0} {1} ({2}) - {3}\r", doc.Fornitore.CAP, doc.Fornitore.Citta, doc.Fornitore.Provincia, doc.Fornitore.Paese) };
            Run tb4 = new Run() { FontSize = 10, Text = string.Format("Tel. {0}, Fax {1}\r", doc.Fornitore.Telefono, doc.Fornitore.Fax) };
            Run tb5 = new Run() { FontSize = 10, Text = string.Format("{0}\r", doc.Fornitore.Email) };
            Run tb6 = new Run() { FontSize = 10, Text = string.Format("{0}\r", doc.Fornitore.Web) };
            Run tb7 = new Run() { FontSize = 10, Text = string.Format("P.IVA {0}", doc.Fornitore.PartitaIVA) };
            paragrafo.Inlines.Add(tb1);
            paragrafo.Inlines.Add(tb2);
            paragrafo.Inlines.Add(tb3);
            paragrafo.Inlines.Add(tb4);
            paragrafo.Inlines.Add(tb5);
            paragrafo.Inlines.Add(tb6);
            paragrafo.Inlines.Add(tb7);
            // The tax code is added after " - " on the same line as the P.IVA, and only when it is
            // non-empty.
            if (!string.IsNullOrEmpty(doc.Fornitore.CodiceFiscale))
            {
                Run tb8 = new Run() { FontSize = 10, Text = " - " + doc.Fornitore.CodiceFiscale };
                paragrafo.Inlines.Add(tb8);
            }

            // The note starts on a new line because of its leading "\r". It is skipped when null
            // or empty.
            if (!string.IsNullOrEmpty(doc.Fornitore.Nota))
            {
                Run tb9 = new Run() { FontSize = 10, Text = "\r" + doc.Fornitore.Nota };
                paragrafo.Inlines.Add(tb9);
            }

            RichTextBlock richTextBlock = new RichTextBlock() { FontSize = 12 };
            richTextBlock.Blocks.Add(paragrafo);
            // Stretched in both directions inside the 3 px column, the border draws a coloured
            // vertical bar as tall as the row.
            Border border = new Border() { Background = colorebold, VerticalAlignment = VerticalAlignment.Stretch, HorizontalAlignment = HorizontalAlignment.Stretch };
            layoutRoot.Children.Add(logo);
            Grid.SetColumn(logo, 0);
            Grid.SetRow(logo, 0);
            layoutRoot.Children.Add(border);
            Grid.SetColumn(border, 1);
            Grid.SetRow(border, 0);
            layoutRoot.Children.Add(richTextBlock);
            Grid.SetColumn(richTextBlock, 2);
            Grid.SetRow(richTextBlock, 0);
            return layoutRoot;
        }
    }

}
