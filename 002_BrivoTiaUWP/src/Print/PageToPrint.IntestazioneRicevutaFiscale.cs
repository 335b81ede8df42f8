/*
 * Builds the header block of a fiscal receipt as a XAML Grid with three stacked rows: small
 * caption labels, a thick horizontal bar, and the bold title, document number and date beneath
 * their captions. Each element is added to the grid's children and then placed with the attached
 * Grid.SetRow/SetColumn properties.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using BrivoTia.Models.Documenti;
using ZXing.Common;

namespace BrivoTia.UWP.Print
{
    public sealed partial class PageToPrint : Page
    {
        /// <summary>
        /// Reads only NumeroDocumento and Data from doc. The colorebold brush paints the separator
        /// bar.
        /// </summary>
        internal static Grid GetIntestazioneRicevutaFiscale(DocumentoUscita doc, SolidColorBrush colorebold)

        {
            var grid = new Grid();

            //dichiariamo colonne e righe
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });
            // Star widths share the space by ratio. With weights 2:1:1:1, column 0 gets 2/5 (40%)
            // of the width and each other column gets 20%. Column 3 holds no text, but it still
            // takes its share and is covered by the bar.
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            // Auto rows size to their content, so the middle row is exactly as tall as the 2-pixel
            // bar.
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

            //tipo di documento
            var headerSize = 9;
            // Header captions share the 9-point headerSize so they read as secondary to the
            // 12-point values in row 2.
            TextBlock TipoDocumento = new TextBlock();
            TipoDocumento.Text = "tipo di documento";
            TipoDocumento.FontSize = headerSize;
            var cella = TipoDocumento;
            grid.Children.Add(cella);

            Grid.SetRow(cella, 0);
            Grid.SetColumn(cella, 0);


            //numero
            var sx = new TextBlock();
            sx.Text = "numero";
            sx.FontSize = headerSize;
            sx.TextAlignment = Windows.UI.Xaml.TextAlignment.Center;

            // cella is reused, so each SetRow/SetColumn call applies to the block just assigned
            // to it.
            cella = sx;
            grid.Children.Add(cella);

            Grid.SetRow(cella, 0);
            Grid.SetColumn(cella, 1);

            //data
            var dx = new TextBlock();
            dx.Text = "data";
            dx.FontSize = headerSize;
            dx.TextAlignment = Windows.UI.Xaml.TextAlignment.Center;

            cella = dx;
            grid.Children.Add(cella);

            Grid.SetRow(cella, 0);
            Grid.SetColumn(cella, 2);

            //bordo gross
            var bordogross = new Border()
            {
                Background = colorebold,
                Height = 2,
                HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch
            };
            grid.Children.Add(bordogross);

            // A column span of 4 stretches the bar under every column, including the empty fourth
            // one, so it draws a full-width rule.
            Grid.SetColumn(bordogross, 0);
            Grid.SetRow(bordogross, 1);
            Grid.SetColumnSpan(bordogross, 4);

            //titolo
            string tipo = "Ricevuta Fiscale";
            var titolo = new Paragraph();
            var rinline = new Run() { Text = tipo, FontSize = 12, FontWeight = FontWeights.Bold };
            titolo.Inlines.Add(rinline);

            // The title is built as a Paragraph with a bold Run inside a RichTextBlock, left
            // aligned in the wide first column.
            RichTextBlock t = new RichTextBlock();
            t.HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left;
            t.Blocks.Add(titolo);
            grid.Children.Add(t);

            Grid.SetColumn(t, 0);
            Grid.SetRow(t, 2);

            //numero del documento
            TextBlock num = new TextBlock()
            {
                Text = doc.NumeroDocumento,
                TextAlignment = Windows.UI.Xaml.TextAlignment.Center,
                FontSize = 12,
                FontWeight = FontWeights.Bold
            };
            grid.Children.Add(num);

            Grid.SetColumn(num, 1);
            Grid.SetRow(num, 2);

            //data del documento
            TextBlock data = new TextBlock()
            {
                Text = String.Format("{0:d}", doc.Data),
                TextAlignment = Windows.UI.Xaml.TextAlignment.Center,
                FontSize = 12,
                FontWeight = FontWeights.Bold

            };
            // The "{0:d}" format renders doc.Data with the current culture's short date pattern,
            // centred under the "data" caption.
            grid.Children.Add(data);

            Grid.SetColumn(data, 2);
            Grid.SetRow(data, 2);

            // The grid is returned without a parent, so the caller decides where it goes in the
            // printed page.
            return grid;
        }
    }
}
