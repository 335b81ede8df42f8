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
		/// Builds a four-column VAT table: header in row 0, one row per VAT code, a separator row,
		/// then a totals row for taxable amount and tax.
		/// </summary>
		public static Grid GetDocsIVA(List<DocumentoUscita> docs, SolidColorBrush colorebold, SolidColorBrush sfondo)
		{
			double fontSize = 14;
			Grid gridASSIVA = new Grid()
			{
				BorderBrush = colorebold,
				BorderThickness = new Thickness(1, 1, 1, 1)
			};
			gridASSIVA.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
			gridASSIVA.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
			gridASSIVA.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
			gridASSIVA.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
			// Row 0 holds the headers; each header's bottom border draws the line under the
			// heading.
			gridASSIVA.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

			var elementCodIVA = new TextBlock() { FontSize = fontSize, Text = "Cod. IVA", HorizontalTextAlignment = TextAlignment.Center };
			var borderCodIVA = new Border() { Child = elementCodIVA, Background = sfondo, BorderBrush = colorebold, BorderThickness = new Thickness(0, 0, 0, 1) };
			gridASSIVA.Children.Add(borderCodIVA);
			Grid.SetColumn(borderCodIVA, 0);
			Grid.SetRow(borderCodIVA, 0);

			var elementimp = new TextBlock() { FontSize = fontSize, Text = "Imponibile", HorizontalTextAlignment = TextAlignment.Center };
			var borderimp = new Border() { Child = elementimp, Background = sfondo, BorderBrush = colorebold, BorderThickness = new Thickness(0, 0, 0, 1) };
			gridASSIVA.Children.Add(borderimp);
			Grid.SetColumn(borderimp, 1);
			Grid.SetRow(borderimp, 0);

			var elementIVA = new TextBlock() { FontSize = fontSize, Text = "% IVA", HorizontalTextAlignment = TextAlignment.Center };
			var borderiva = new Border() { Child = elementIVA, Background = sfondo, BorderBrush = colorebold, BorderThickness = new Thickness(0, 0, 0, 1) };
			gridASSIVA.Children.Add(borderiva);
			Grid.SetColumn(borderiva, 2);
			Grid.SetRow(borderiva, 0);


			var elementiva = new TextBlock() { FontSize = fontSize, Text = "Imposta", HorizontalTextAlignment = TextAlignment.Center };
			var borderimpo = new Border() { Child = elementiva, Background = sfondo, BorderBrush = colorebold, BorderThickness = new Thickness(0, 0, 0, 1) };
			gridASSIVA.Children.Add(borderimpo);
			Grid.SetColumn(borderimpo, 3);
			Grid.SetRow(borderimpo, 0);

			// Both totals below are summed from this same list, so they always match the printed
			// rows.
			List<RiepilogoIVA> rep = docs.GetDettaglioIVAContabile();
			// Starts at 1 because row 0 is the header. It advances only on the fourth cell, so all
			// four cells of a code share a row. With 3 codes, details use rows 1–3, the separator
			// row 4 and the totals row 5.
			int ind = 1;
			foreach (RiepilogoIVA ob in rep)
			{
				// A RowDefinition is added before each row is filled, because a Grid places any
				// higher row index in its last defined row and would stack the cells.
				gridASSIVA.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
				var elementiCodIVA = new TextBlock() { FontSize = fontSize, Text = ob.Codice, HorizontalTextAlignment = TextAlignment.Center, Padding = new Thickness(5, 3, 5, 3) };
				gridASSIVA.Children.Add(elementiCodIVA);
				Grid.SetColumn(elementiCodIVA, 0);
				Grid.SetRow(elementiCodIVA, ind);

				// The "c" format uses the current culture's currency symbol and decimals.
				var elementiI = new TextBlock() { FontSize = fontSize, Text = $"{ob.Imponibile:c}", HorizontalTextAlignment = TextAlignment.Right, Padding = new Thickness(5, 3, 5, 3) };
				gridASSIVA.Children.Add(elementiI);
				Grid.SetColumn(elementiI, 1);
				Grid.SetRow(elementiI, ind);

				// The rate has no format specifier, so it prints in the value's default text form.
				var elementiA = new TextBlock() { FontSize = fontSize, Text = $"{ob.Percentuale}", HorizontalTextAlignment = TextAlignment.Right, Padding = new Thickness(5, 3, 5, 3) };
				gridASSIVA.Children.Add(elementiA);
				Grid.SetColumn(elementiA, 2);
				Grid.SetRow(elementiA, ind);

				var elementit = new TextBlock() { FontSize = fontSize, Text = $"{ob.IVA:c}", HorizontalTextAlignment = TextAlignment.Right, Padding = new Thickness(5, 3, 5, 3) };
				gridASSIVA.Children.Add(elementit);
				Grid.SetColumn(elementit, 3);
				Grid.SetRow(elementit, ind++);
			}

			// With an empty list, the separator falls in row 1 and the totals show zero amounts.
			gridASSIVA.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
			// Equal MinHeight and MaxHeight give a one-pixel rule, inset 10 on each side.
			var spaziolin = new Border
			{
				Background = colorebold,
				MinHeight = 1,
				MaxHeight = 1,
				Margin = new Thickness(10, 0, 10, 0)
			};
			gridASSIVA.Children.Add(spaziolin);
			Grid.SetColumn(spaziolin, 0);
			// Advanced here so the totals row comes after the separator.
			Grid.SetRow(spaziolin, ind++);
			Grid.SetColumnSpan(spaziolin, 4);


			gridASSIVA.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

			var eletiv = new TextBlock() { FontSize = fontSize, Text = $"Totale imposte", HorizontalTextAlignment = TextAlignment.Center };
			gridASSIVA.Children.Add(eletiv);
			Grid.SetColumn(eletiv, 0);
			Grid.SetRow(eletiv, ind);

			var eletive = new TextBlock() { FontSize = fontSize, Text = $" ", HorizontalTextAlignment = TextAlignment.Center };
			gridASSIVA.Children.Add(eletive);
			Grid.SetColumn(eletive, 0);
			Grid.SetRow(eletive, ind);

			var eletiva = new TextBlock() { FontSize = fontSize, Text = $"{rep.Sum(o => o.Imponibile):c}", HorizontalTextAlignment = TextAlignment.Right };
			gridASSIVA.Children.Add(eletiva);
			Grid.SetColumn(eletiva, 1);
			Grid.SetRow(eletiva, ind);

			var alt = new TextBlock() { FontSize = fontSize, Text = $" ", HorizontalTextAlignment = TextAlignment.Right };
			gridASSIVA.Children.Add(alt);
			Grid.SetColumn(alt, 2);
			Grid.SetRow(alt, ind);

			var elelt = new TextBlock() { FontSize = fontSize, Text = $"{rep.Sum(o => o.IVA):c}", HorizontalTextAlignment = TextAlignment.Right };
			gridASSIVA.Children.Add(elelt);
			Grid.SetColumn(elelt, 3);
			Grid.SetRow(elelt, ind);

			// A star-height row takes any height the parent gives beyond the rows' content.
			gridASSIVA.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

			var elepe34 = new TextBlock() { FontSize = fontSize, Text = $" ", HorizontalTextAlignment = TextAlignment.Right };
			gridASSIVA.Children.Add(elepe34);
			Grid.SetColumn(elepe34, 0);
			Grid.SetRow(elepe34, ind);



			return gridASSIVA;
		}
	}
}
