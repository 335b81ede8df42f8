/*
 * Builds the IVA summary table for a print page as a XAML Grid. It has a header row, one row for
 * each summary entry computed from the given documents, a one-pixel separator and a totals row.
 * The caller supplies the two brushes: one colours the outer border, the header underline and the
 * separator, and the other fills the header cells. The grid is returned without being attached to
 * anything, so the caller decides where it goes.
 */
using BrivoTia.Models.Ambienti;
using BrivoTia.Models.Comande;
using BrivoTia.Models.Documenti;
using BrivoTia.Models.Fiscale;
using BrivoTia.Util;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using ZXing;

namespace BrivoTia.UWP.Print
{
	public sealed partial class PageToPrint : Page
	{

		/// <summary>
		/// Row layout, traced for a summary with two entries: the header is row 0, the entries are
		/// rows 1 and 2, the separator is row 3 and the totals are row 4. A final star-height row
		/// makes six row definitions in all.
		/// </summary>
		public static Grid GetDocsIVA(List<DocumentoUscita> docs, SolidColorBrush colorebold, SolidColorBrush sfondo)
		{
			// One font size is shared by every cell, so header, data and totals text stay the same
			// height.
			double fontSize = 14;
			Grid gridASSIVA = new Grid()
			{
				BorderBrush = colorebold,
				BorderThickness = new Thickness(1, 1, 1, 1)
			};
			// Four equal star columns each take a quarter of the width, whatever length the text
			// in them has.
			gridASSIVA.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
			gridASSIVA.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
			gridASSIVA.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
			gridASSIVA.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
			gridASSIVA.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

			var elementCodIVA = new TextBlock() { FontSize = fontSize, Text = "Cod. IVA", HorizontalTextAlignment = TextAlignment.Center };
			// Only the bottom edge of each header border is drawn, which gives a single line under
			// the header across all four columns.
			var borderCodIVA = new Border() { Child = elementCodIVA, Background = sfondo, BorderBrush = colorebold, BorderThickness = new Thickness(0, 0, 0, 1) };
			gridASSIVA.Children.Add(borderCodIVA);
			Grid.SetColumn(borderCodIVA, 0);
			Grid.SetRow(borderCodIVA, 0);

			var elementImponibile = new TextBlock() { FontSize = fontSize, Text = "Imponibile", HorizontalTextAlignment = TextAlignment.Center };
			var borderImponibile = new Border() { Child = elementImponibile, Background = sfondo, BorderBrush = colorebold, BorderThickness = new Thickness(0, 0, 0, 1) };
			gridASSIVA.Children.Add(borderImponibile);
			Grid.SetColumn(borderImponibile, 1);
			Grid.SetRow(borderImponibile, 0);

			var elementIVA = new TextBlock() { FontSize = fontSize, Text = "% IVA", HorizontalTextAlignment = TextAlignment.Center };
			var borderIVA = new Border() { Child = elementIVA, Background = sfondo, BorderBrush = colorebold, BorderThickness = new Thickness(0, 0, 0, 1) };
			gridASSIVA.Children.Add(borderIVA);
			Grid.SetColumn(borderIVA, 2);
			Grid.SetRow(borderIVA, 0);


			var elementImposta = new TextBlock() { FontSize = fontSize, Text = "Imposta", HorizontalTextAlignment = TextAlignment.Center };
			var borderImposta = new Border() { Child = elementImposta, Background = sfondo, BorderBrush = colorebold, BorderThickness = new Thickness(0, 0, 0, 1) };
			gridASSIVA.Children.Add(borderImposta);
			Grid.SetColumn(borderImposta, 3);
			Grid.SetRow(borderImposta, 0);

			// The same list feeds both the data rows and the two sums further down, so the totals
			// always match the rows printed above them.
			List<RiepilogoIVA> rep = docs.GetDettaglioIVAContabile();
			// Starts at 1 because row 0 holds the header. It is advanced only on the last cell of
			// each entry, so all four cells of an entry land on the same row.
			int ind = 1;
			foreach (RiepilogoIVA ob in rep)
			{
				gridASSIVA.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
				var elementiCodIVA = new TextBlock() { FontSize = fontSize, Text = ob.Codice, HorizontalTextAlignment = TextAlignment.Center, Padding = new Thickness(5, 3, 5, 3) };
				gridASSIVA.Children.Add(elementiCodIVA);
				Grid.SetColumn(elementiCodIVA, 0);
				Grid.SetRow(elementiCodIVA, ind);

				// The "c" format prints a currency amount in the current culture. The percentage
				// in the next cell uses default formatting, with no percent sign added.
				var elementiImponibile = new TextBlock() { FontSize = fontSize, Text = $"{ob.Imponibile:c}", HorizontalTextAlignment = TextAlignment.Right, Padding = new Thickness(5, 3, 5, 3) };
				gridASSIVA.Children.Add(elementiImponibile);
				Grid.SetColumn(elementiImponibile, 1);
				Grid.SetRow(elementiImponibile, ind);

				var elementiPercentuale = new TextBlock() { FontSize = fontSize, Text = $"{ob.Percentuale}", HorizontalTextAlignment = TextAlignment.Right, Padding = new Thickness(5, 3, 5, 3) };
				gridASSIVA.Children.Add(elementiPercentuale);
				Grid.SetColumn(elementiPercentuale, 2);
				Grid.SetRow(elementiPercentuale, ind);

				var elementiImposta = new TextBlock() { FontSize = fontSize, Text = $"{ob.IVA:c}", HorizontalTextAlignment = TextAlignment.Right, Padding = new Thickness(5, 3, 5, 3) };
				gridASSIVA.Children.Add(elementiImposta);
				Grid.SetColumn(elementiImposta, 3);
				Grid.SetRow(elementiImposta, ind++);
			}

			// After the loop, ind points at the first free row. The post-increment on the
			// separator's row leaves ind on the row where the totals go.
			gridASSIVA.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
			var separatore = new Border
			{
				Background = colorebold,
				MinHeight = 1,
				MaxHeight = 1,
				Margin = new Thickness(10, 0, 10, 0)
			};
			gridASSIVA.Children.Add(separatore);
			Grid.SetColumn(separatore, 0);
			Grid.SetRow(separatore, ind++);
			// Spanning all four columns, with a margin of 10 on each side, gives a line that stops
			// short of the outer border.
			Grid.SetColumnSpan(separatore, 4);


			gridASSIVA.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

			var totaleTitolo = new TextBlock() { FontSize = fontSize, Text = $"Totale imposte", HorizontalTextAlignment = TextAlignment.Center };
			gridASSIVA.Children.Add(totaleTitolo);
			Grid.SetColumn(totaleTitolo, 0);
			Grid.SetRow(totaleTitolo, ind);

			var spazioTitolo = new TextBlock() { FontSize = fontSize, Text = $" ", HorizontalTextAlignment = TextAlignment.Center };
			gridASSIVA.Children.Add(spazioTitolo);
			Grid.SetColumn(spazioTitolo, 0);
			Grid.SetRow(spazioTitolo, ind);

			// Sum over an empty list yields zero, so a summary with no entries still prints a
			// totals row showing zero amounts.
			var totaleImponibile = new TextBlock() { FontSize = fontSize, Text = $"{rep.Sum(o => o.Imponibile):c}", HorizontalTextAlignment = TextAlignment.Right };
			gridASSIVA.Children.Add(totaleImponibile);
			Grid.SetColumn(totaleImponibile, 1);
			Grid.SetRow(totaleImponibile, ind);

			var spazioPercentuale = new TextBlock() { FontSize = fontSize, Text = $" ", HorizontalTextAlignment = TextAlignment.Right };
			gridASSIVA.Children.Add(spazioPercentuale);
			Grid.SetColumn(spazioPercentuale, 2);
			Grid.SetRow(spazioPercentuale, ind);

			var totaleImposta = new TextBlock() { FontSize = fontSize, Text = $"{rep.Sum(o => o.IVA):c}", HorizontalTextAlignment = TextAlignment.Right };
			gridASSIVA.Children.Add(totaleImposta);
			Grid.SetColumn(totaleImposta, 3);
			Grid.SetRow(totaleImposta, ind);

			// This star row takes any leftover height when the grid is given more room than its
			// content needs, so the filled rows stay at their natural height.
			gridASSIVA.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

			var spazioFinale = new TextBlock() { FontSize = fontSize, Text = $" ", HorizontalTextAlignment = TextAlignment.Right };
			gridASSIVA.Children.Add(spazioFinale);
			Grid.SetColumn(spazioFinale, 0);
			Grid.SetRow(spazioFinale, ind);



			// The caller places the finished grid on the page.
			return gridASSIVA;
		}
	}
}
