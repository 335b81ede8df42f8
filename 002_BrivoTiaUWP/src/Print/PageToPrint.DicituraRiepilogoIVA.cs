/*
 * Builds the XAML elements of a printed page: a self-contained footer grid of fixed notices, and
 * one row of a VAT summary table placed into a grid the caller owns. Both methods are static and
 * share no state. The caller passes in the brushes for lines and cell backgrounds. GetDicitura
 * returns a new Grid for the caller to place. AddRiepilogoIVA instead changes the grid it is
 * given: it adds row definitions and bordered cells at row riga, so the caller must already have
 * defined the columns these cells use and must track which row index to pass next.
 */
using BrivoTia.Util;
using BrivoTia.Pages.PopupPage;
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
using Windows.Storage;
using Windows.ApplicationModel.Resources;
using BrivoTia.Print;
using BrivoTia.UWP.Helpers;


namespace BrivoTia.UWP.Print
{
    public sealed partial class PageToPrint : Page
    {



        /// <summary>
        /// Lays out a 1:2 two-column grid with three auto-height rows. Row 0 holds the bold notice
        /// across both columns, row 1 holds a thin rule, and row 2 holds the CONAI line on the left
        /// and the sales conditions on the right. The colorebold brush colors both the outer frame
        /// and the rule.
        /// </summary>
        internal static Grid GetDicitura(SolidColorBrush colorebold)
        {
            
            Grid gridDiciture = new Grid
            {
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 1, 1, 1),
                Padding = new Thickness(2),
                ColumnSpacing = 5
            };
            // Star widths split the space left after the frame, the padding and the 5-pixel column
            // spacing. For example, with 303 pixels left, the left column gets 101 and the right
            // column gets 202.
            gridDiciture.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridDiciture.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            gridDiciture.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            gridDiciture.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            gridDiciture.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            string DicitureRevisioneIVAFattura = "Assolve gli obblighi di cui art.62, comma 1, del decreto legge 24 gennaio 2012, n. 1, convertito, con modificazioni dalla legge 24 marzo 2012, n.27. Durata del contratto limitata alla presente fornitura.";
            string DicitureContributoCONAIAssolto = "Contributo CONAI assolto ove dovuto";
            string DicitureCondizioniGeneraliDiVendita = "CONDIZIONI GENERALI DI VENDITA: 1) Non si accettano reclami se non al momento del ricevimento della merce o della fattura 2) Pagamento entro 15 giorni dal ricevimento della fattura, in caso contrario emetteremo tratta a vista senza altro avviso. 3) Per qualsiasi controversia il Foro compentente è quello di Teramo.";
            Paragraph paragraphRV = new Paragraph();
            var runRV = new Run() { FontSize = 8, Text = DicitureRevisioneIVAFattura, FontWeight = FontWeights.Bold };
            paragraphRV.Inlines.Add(runRV);
            RichTextBlock rvRevisioneIVAFattura = new RichTextBlock
            {
                HorizontalTextAlignment = TextAlignment.Center,
            };
            rvRevisioneIVAFattura.Blocks.Add(paragraphRV);

            // Without the column span of 2 set below, the centered notice would be limited to the
            // narrow left column.
            gridDiciture.Children.Add(rvRevisioneIVAFattura);
            Grid.SetColumn(rvRevisioneIVAFattura, 0);
            Grid.SetRow(rvRevisioneIVAFattura, 0);
            Grid.SetColumnSpan(rvRevisioneIVAFattura, 2);

            // There is no child, so the 1-pixel height plus the background draws a horizontal
            // line. It stretches across both columns because of its span.
            Border borderBarra = new Border { Background = colorebold, Height = 1 };
            gridDiciture.Children.Add(borderBarra);
            Grid.SetColumn(borderBarra, 0);
            Grid.SetRow(borderBarra, 1);
            Grid.SetColumnSpan(borderBarra, 2);

            Paragraph paragraphCC = new Paragraph();
            var runCC = new Run() { FontSize = 8, Text = DicitureContributoCONAIAssolto, FontWeight = FontWeights.Normal };
            paragraphCC.Inlines.Add(runCC);
            RichTextBlock rvContributoCONAIAssolto = new RichTextBlock
            {
                HorizontalTextAlignment = TextAlignment.Center,
            };
            rvContributoCONAIAssolto.Blocks.Add(paragraphCC);
            gridDiciture.Children.Add(rvContributoCONAIAssolto);
            Grid.SetColumn(rvContributoCONAIAssolto, 0);
            Grid.SetRow(rvContributoCONAIAssolto, 2);
            // A new Paragraph is needed here because a block can belong to only one RichTextBlock.
            // The earlier paragraph stays in the CONAI text block; reassigning the variable does
            // not remove it.
            paragraphCC = new Paragraph();
            var runCC2 = new Run() { FontSize = 8, Text = DicitureCondizioniGeneraliDiVendita, FontWeight = FontWeights.Normal };
            paragraphCC.Inlines.Add(runCC2);
            RichTextBlock rvCondizioniGeneraliDiVendita = new RichTextBlock
            {
                HorizontalTextAlignment = TextAlignment.Left,
            };

            rvCondizioniGeneraliDiVendita.Blocks.Add(paragraphCC);
            gridDiciture.Children.Add(rvCondizioniGeneraliDiVendita);
            // The conditions text goes in the wider column 1 of row 2 and is left-aligned, unlike
            // the two centered texts above it.
            Grid.SetColumn(rvCondizioniGeneraliDiVendita, 1);
            Grid.SetRow(rvCondizioniGeneraliDiVendita, 2);

            return gridDiciture;
        }

        /// <summary>
        /// Aggiunge riga con riepilogo IVA
        /// </summary>
        internal static void AddRiepilogoIVA(GruppoIVA doc, Grid gridpag, int riga, SolidColorBrush colorebold, SolidColorBrush sfondo)
        {
            // Each call adds an auto-height row definition. The placement below still uses the
            // caller's riga, so the caller has to keep riga in step with the rows it has added.
            gridpag.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            // rh is the font size for every text cell in the row. bmarg is the padding on all four
            // sides of each cell.
            double rh = 10;
            int bmarg = 3;

            // Null Causale, Numero or Cliente values are shown as empty text instead of being
            // passed to TextBlock.Text as null.
            TextBlock tb1 = new TextBlock {FontSize = rh, Text = doc.Causale ?? ""};
            tb1.HorizontalTextAlignment = TextAlignment.Left;
            // Only the top border is drawn. Stacked rows are therefore split by one horizontal
            // line, with no vertical lines between cells.
            Border bordNumero1 = new Border
            {
                Child = tb1, 
                BorderThickness = new Thickness(0, 1, 0, 0), 
                Padding = new Thickness(bmarg, bmarg, bmarg, bmarg),
                BorderBrush = colorebold
            };
            bordNumero1.Background = sfondo;
            gridpag.Children.Add(bordNumero1);
            Grid.SetColumn(bordNumero1, 0);
            Grid.SetRow(bordNumero1, riga);


            TextBlock tb2 = new TextBlock { FontSize = rh, Text = doc.Numero ?? "" };
            tb2.HorizontalTextAlignment = TextAlignment.Center;
            Border bordNumero2 = new Border
            {
                Child = tb2,
                BorderThickness = new Thickness(0, 1, 0, 0),
                Padding = new Thickness(bmarg, bmarg, bmarg, bmarg),
                BorderBrush = colorebold
            };
            bordNumero2.Background = sfondo;
            gridpag.Children.Add(bordNumero2);
            Grid.SetColumn(bordNumero2, 1);
            Grid.SetRow(bordNumero2, riga);


            // Uses the standard "d" format string, which for a DateTime gives the current
            // culture's short date pattern.
            TextBlock tb3 = new TextBlock { FontSize = rh, Text = doc.Data.ToString("d") };
            tb3.HorizontalTextAlignment = TextAlignment.Center;
            Border bordNumero3 = new Border
            {
                Child = tb3,
                BorderThickness = new Thickness(0, 1, 0, 0),
                Padding = new Thickness(bmarg, bmarg, bmarg, bmarg),
                BorderBrush = colorebold
            };
            bordNumero3.Background = sfondo;
            gridpag.Children.Add(bordNumero3);
            Grid.SetColumn(bordNumero3, 2);
            Grid.SetRow(bordNumero3, riga);

            TextBlock tb4 = new TextBlock { FontSize = rh, Text = doc.Cliente ?? "" };
            tb4.HorizontalTextAlignment = TextAlignment.Left;
            Border bordNumero4 = new Border
            {
                Child = tb4,
                BorderThickness = new Thickness(0, 1, 0, 0),
                Padding = new Thickness(bmarg, bmarg, bmarg, bmarg),
                BorderBrush = colorebold
            };
            bordNumero4.Background = sfondo;
            gridpag.Children.Add(bordNumero4);
            Grid.SetColumn(bordNumero4, 3);
            Grid.SetRow(bordNumero4, riga);

            // The element from GetDocIVA becomes the child of the last cell. It gets the same top
            // border, padding and background as the four text cells.
            var tbIVA = GetDocIVA(doc, colorebold,sfondo);
            Border bordIVA = new Border
            {
                Child = tbIVA,
                BorderThickness = new Thickness(0, 1, 0, 0),
                Padding = new Thickness(bmarg, bmarg, bmarg, bmarg),
                BorderBrush = colorebold
            };
            bordIVA.Background = sfondo;
            gridpag.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            gridpag.Children.Add(bordIVA);
            Grid.SetColumn(bordIVA, 4);
            Grid.SetRow(bordIVA, riga);
            // Starts at column 4 and may span up to five columns. The grid limits the span to the
            // columns that actually exist from column 4 on.
            Grid.SetColumnSpan(bordIVA, 5);
        }

    }
}
