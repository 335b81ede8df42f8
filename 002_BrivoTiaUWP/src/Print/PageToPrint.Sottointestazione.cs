/*
 * Builds the block printed beneath a document's header: a one-column grid whose single auto-height
 * row holds a rich text block with a payment label and the company's bank coordinates, read from
 * the AZIENDA setting. The grid is returned for the caller to place.
 */
namespace BrivoTia.UWP.Print
{
    using System;
    using System.IO;
    using BrivoTia.Models;
    using BrivoTia.Models.Documenti;
    using Windows.Foundation;
    using Windows.UI;
    using Windows.UI.Core;
    using Windows.UI.Text;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Controls;
    using Windows.UI.Xaml.Controls.Primitives;
    using Windows.UI.Xaml.Documents;
    using Windows.UI.Xaml.Media;
    using Windows.UI.Xaml.Navigation;

    using Path = System.IO.Path;

    public sealed partial class PageToPrint : Page
    {
        #region Methods

        internal static Grid GetSottointestazione(DocumentoUscita doc, SolidColorBrush colorebold)
        {
            Grid sottointestazione = new Grid();
            sottointestazione.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // Auto height lets the row grow to fit the text.
            sottointestazione.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            Paragraph pagamento = new Paragraph();

            Run testohead = new Run() {  FontSize = 9, Text = "pagamento: ", FontWeight = FontWeights.Normal };
            pagamento.Inlines.Add(testohead);

            // The AZIENDA setting and its IBANS value must be non-null, or the Replace below
            // throws.
            Fornitore azienda = AppManager.Impostazioni.GetImpostazione<Fornitore>("AZIENDA");

            pagamento.Inlines.Add(new Run { Text = "\rcoordinate bancarie:\r", FontSize = 9, FontWeight = FontWeights.Normal });
            // Several IBANs stored with semicolons between them print on one bold line, so "A;B"
            // becomes "A - B".
            pagamento.Inlines.Add(new Run
            {
                Text = (azienda.IBANS).Replace(";", " - "),
                FontWeight = FontWeights.Bold,
                FontSize = 9,
            });

            RichTextBlock descrizione = new RichTextBlock()
            {
                HorizontalTextAlignment = TextAlignment.Left,
            };
            descrizione.Blocks.Add(pagamento);
            sottointestazione.Children.Add(descrizione);
            // Row and column zero put the text in the grid's only cell.
            Grid.SetColumn(descrizione, 0);
            Grid.SetRow(descrizione, 0);

            return sottointestazione;
        }

        #endregion Methods 
    }
}
