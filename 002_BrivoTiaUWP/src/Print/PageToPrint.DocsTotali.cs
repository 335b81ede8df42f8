/*
 * Builds the printed totals blocks for a report page out of XAML elements created in code.
 * GetDocsTotali sums the accounting amounts of a list of outgoing documents into a vertical stack
 * of bordered boxes. It places that stack to the right of the VAT grid returned by GetDocsIVA and
 * returns the combined grid. InserisciTotale writes a separator line and a row of four daily
 * totals into a page grid the caller has already laid out, so it relies on that grid's columns.
 * Both methods take the border brush and the highlight background from the caller.
 */
using BrivoTia.Models.Documenti;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;

namespace BrivoTia.UWP.Print
{
    public sealed partial class PageToPrint : Page
    {
        /// <summary>
        /// Returns a new grid rather than changing one, so the caller decides where the totals
        /// block goes on the page.
        /// </summary>
        internal static Grid GetDocsTotali(List<DocumentoUscita> docs,  SolidColorBrush colorebold, SolidColorBrush sfondo)
        {
			Grid gridltot = new Grid();
			// The left column takes three quarters of the width for the VAT table, and the right
			// column takes one quarter for the stack of totals.
			gridltot.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
			gridltot.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			double fontsize = 14;

			// Counts the rows of gridiri. It ends at 4, or at 5 when the accessory-costs box is
			// added, and is then reused below to place both halves in gridltot.
			int row = 0; //rappresenta la riga del report
			gridltot.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

			Grid to_iva = GetDocsIVA(docs, colorebold, sfondo);

			// Sum over an empty list gives 0, so an empty docs list still produces every box, each
			// showing a zero currency amount.
			decimal totimponibile = docs.Sum(o => o.ImponibileContabile);
			decimal totcauzioni = 0;
			decimal totiva = docs.Sum(o => o.IVAContabile);
			decimal totaleloquale = docs.Sum(o => o.TotaleContabile);
			decimal totcostiaccessori = docs.Sum(o => o.CostiAccessori);

			Grid gridiri = new Grid();
			gridiri.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			Border brdimp = new Border { BorderBrush = colorebold, BorderThickness = new Thickness(1), };
			var rich = new RichTextBlock { HorizontalTextAlignment = TextAlignment.Center };
			var para1 = new Paragraph();
			// The "\r" breaks the line so the amount sits under its label. The label is 10pt and
			// the amount 14pt. Format "c" uses the current culture's currency.
			para1.Inlines.Add(new Run { Text = "imponibile:\r", FontSize = fontsize - 4, FontWeight = FontWeights.Normal });
			para1.Inlines.Add(new Run { Text = $"{totimponibile:c}", FontSize = fontsize, FontWeight = FontWeights.Bold });
			rich.Blocks.Add(para1);
			brdimp.Child = rich;
			gridiri.Children.Add(brdimp);
			Grid.SetColumn(brdimp, 0);
			Grid.SetRow(brdimp, row++);
			// A RowDefinition is added before each box, so the definition count always matches the
			// next row index. This one backs the VAT box at row 1.
			gridiri.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			Border brdiva = new Border { BorderBrush = colorebold, BorderThickness = new Thickness(1), };
			rich = new RichTextBlock { HorizontalTextAlignment = TextAlignment.Center };
			para1 = new Paragraph();
			para1.Inlines.Add(new Run { Text = "totale IVA:\r", FontSize = fontsize - 4, FontWeight = FontWeights.Normal });
			para1.Inlines.Add(new Run { Text = $"{totiva:c}", FontSize = fontsize, FontWeight = FontWeights.Bold });
			rich.Blocks.Add(para1);
			brdiva.Child = rich;
			gridiri.Children.Add(brdiva);
			Grid.SetColumn(brdiva, 0);
			Grid.SetRow(brdiva, row++);
			gridiri.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

			Border brdcaus = new Border { BorderBrush = colorebold, BorderThickness = new Thickness(1), };
			rich = new RichTextBlock { HorizontalTextAlignment = TextAlignment.Center };
			para1 = new Paragraph();
			para1.Inlines.Add(new Run { Text = "cauzioni (IVA Es. Art. 15):\r", FontSize = fontsize - 4, FontWeight = FontWeights.Normal });
			para1.Inlines.Add(new Run { Text = $"{totcauzioni:c}", FontSize = fontsize, FontWeight = FontWeights.Bold });
			rich.Blocks.Add(para1);
			brdcaus.Child = rich;
			gridiri.Children.Add(brdcaus);
			Grid.SetColumn(brdcaus, 0);
			Grid.SetRow(brdcaus, row++);

			// The box is shown only for a positive sum. With a zero or negative sum it is left out
			// and the document total moves up from row 4 to row 3.
			if (totcostiaccessori > 0)
			{
				gridiri.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

				Border brdcosti = new Border { BorderBrush = colorebold, BorderThickness = new Thickness(1), };
				rich = new RichTextBlock { HorizontalTextAlignment = TextAlignment.Center };
				para1 = new Paragraph();

				para1.Inlines.Add(new Run { Text = "costi accessori:\r", FontSize = fontsize - 4, FontWeight = FontWeights.Normal });
				para1.Inlines.Add(new Run { Text = $"{totcostiaccessori:c}", FontSize = fontsize, FontWeight = FontWeights.Bold });
				rich.Blocks.Add(para1);
				brdcosti.Child = rich;
				gridiri.Children.Add(brdcosti);
				Grid.SetColumn(brdcosti, 0);
				Grid.SetRow(brdcosti, row++);
			}
			// Added in both branches, so the final total box always has a row definition.
			gridiri.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

			// Only this box gets the background brush, which sets the document total apart from
			// the partial amounts above it.
			Border brdlot = new Border {  BorderBrush = colorebold, BorderThickness = new Thickness(1), Background = sfondo};

			var parat = new Paragraph();
			parat.Inlines.Add(new Run { Text = "totale documento:\r", FontSize = fontsize - 4, FontWeight = FontWeights.Normal });
			parat.Inlines.Add(new Run { Text = $"{totaleloquale:c}", FontSize = fontsize, FontWeight = FontWeights.Bold });
			var richt = new RichTextBlock { HorizontalTextAlignment = TextAlignment.Center };
			richt.Blocks.Add(parat);
			brdlot.Child = richt;

			gridiri.Children.Add(brdlot);
			Grid.SetColumn(brdlot, 0);
			Grid.SetRow(brdlot, row++);

			// Both halves get the same row index in gridltot, so they sit side by side.
			gridltot.Children.Add(to_iva);
			Grid.SetColumn(to_iva, 0);
			Grid.SetRow(to_iva, row);
			gridltot.Children.Add(gridiri);
			Grid.SetColumn(gridiri, 1);
			Grid.SetRow(gridiri, row);
			return gridltot;
		}

		/// <summary>
		/// riga is passed by value, so the caller does not see the increment below. The method uses
		/// rows riga and riga+1. The two RowDefinitions are appended at the end, so they back those
		/// rows only if riga equals the grid's row count on entry.
		/// </summary>
		internal static void InserisciTotale(Grid gridpag, int riga, DateTime data, decimal[] totali, SolidColorBrush colorebold, SolidColorBrush sfondo)
		{
			gridpag.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			double fontsize = 10;
			int pd = 3;
			// Equal MinHeight and MaxHeight of 1 turn the filled Border into a one-pixel
			// horizontal rule.
			var hrline = new Border { Background = new SolidColorBrush(Windows.UI.Colors.Black), MaxHeight = 1, MinHeight = 1 };
			
			gridpag.Children.Add(hrline);
			Grid.SetColumn(hrline, 0);
			// Spans columns 0 to 7, the same eight columns filled by the label and the four totals
			// below.
			Grid.SetColumnSpan(hrline, 8);
			Grid.SetRow(hrline, riga++);
			gridpag.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			// "d" formats the date as a short date in the current culture.
			TextBlock txtblk = new TextBlock() { FontSize = fontsize, FontWeight = FontWeights.Bold, Text = $"Totali del {data:d}", HorizontalTextAlignment = TextAlignment.Center };
			Border br = new Border { Child = txtblk, BorderBrush = colorebold, BorderThickness = new Thickness(0), Padding = new Thickness(pd), Background=sfondo };
			gridpag.Children.Add(br);
			Grid.SetColumn(br, 0);
			Grid.SetRow(br, riga);
			Grid.SetColumnSpan(br, 4);

			// totali needs at least four entries, with indices 0 to 3 going to columns 4 to 7. A
			// shorter array throws IndexOutOfRangeException here or in a later cell.
			txtblk = new TextBlock() { FontSize = fontsize, FontWeight = FontWeights.Bold, Text = totali[0].ToString("c"), HorizontalTextAlignment = TextAlignment.Center };
			// A left border only, so adjacent total cells share a single vertical separator line.
			br = new Border { Child = txtblk, BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 0), Padding = new Thickness(pd), Background = sfondo };
			gridpag.Children.Add(br);
			Grid.SetColumn(br, 4);
			Grid.SetRow(br, riga);

			txtblk = new TextBlock() { FontSize = fontsize, FontWeight = FontWeights.Bold, Text = totali[1].ToString("c"), HorizontalTextAlignment = TextAlignment.Center };
			br = new Border { Child = txtblk, BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 0), Padding = new Thickness(pd), Background = sfondo };
			gridpag.Children.Add(br);
			Grid.SetColumn(br, 5);
			Grid.SetRow(br, riga);

			txtblk = new TextBlock() { FontSize = fontsize, FontWeight = FontWeights.Bold, Text = totali[2].ToString("c"), HorizontalTextAlignment = TextAlignment.Center };
			br = new Border { Child = txtblk, BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 0), Padding = new Thickness(pd), Background = sfondo };
			gridpag.Children.Add(br);
			Grid.SetColumn(br, 6);
			Grid.SetRow(br, riga);

			txtblk = new TextBlock() { FontSize = fontsize, FontWeight = FontWeights.Bold, Text = totali[3].ToString("c"), HorizontalTextAlignment = TextAlignment.Center };
			// The last cell also has a right border, which closes the row.
			br = new Border { Child = txtblk, BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 1, 0), Padding = new Thickness(pd), Background = sfondo };
			gridpag.Children.Add(br);
			Grid.SetColumn(br, 7);
			Grid.SetRow(br, riga);
		}
	}
}
