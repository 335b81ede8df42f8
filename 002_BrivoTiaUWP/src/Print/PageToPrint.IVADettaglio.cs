/*
 * Builds the printable tax summary box for an outgoing document as a WPF-style XAML Grid that the
 * rest of the print page places into its layout. A fixed header row is followed by rows added on
 * demand, and a running row index keeps each new cell on the row just defined. The customer's
 * fiscal regime picks the body: a per-rate breakdown with totals for the ordinary regime, a single
 * note for the export/EU regime, and nothing for any other. A stamp duty note and a trailing
 * filler row close the table.
 */
using BrivoTia.Models.Documenti;
using BrivoTia.Util;
using System.Linq;
using Windows.UI;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;

namespace BrivoTia.UWP.Print {
    public sealed partial class PageToPrint : Page
    {
        /// <summary>
        /// Returns a new Grid each call; colorebold draws borders and rules, sfondo fills the
        /// header cells.
        /// </summary>
        private static Grid GetIVADettaglio(DocumentoUscita doc, SolidColorBrush colorebold, SolidColorBrush sfondo)
        {
			Grid grid = new Grid() { BorderBrush = colorebold, BorderThickness = new Thickness(1, 1, 1, 1) };
			#region Colonne
			// Four equal star columns split the table width evenly, so every cell gets a quarter
			// of the width.
			grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
			#endregion
			#region Righe
			// Row 0 is the header; body rows start at 1.
			grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
			#endregion
			double fontSize = 8;

			var tb = new TextBlock
			{
				FontSize = fontSize,
				Text = "Cod. IVA",
				HorizontalTextAlignment = TextAlignment.Center
			};
			// Header text sits in a Border so it can carry the background and a bottom rule, which
			// a bare TextBlock cannot.
			var border = new Border() { Child = tb, Background = sfondo, BorderBrush = colorebold, BorderThickness = new Thickness(0, 0, 0, 1) };
			grid.Children.Add(border);
            Grid.SetColumn(border, 0);
            Grid.SetRow(border, 0);

			tb = new TextBlock
			{
				FontSize = fontSize,
				Text = "Imponibile",
				HorizontalTextAlignment = TextAlignment.Center
			};
			border = new Border() { Child = tb, Background = sfondo, BorderBrush = colorebold, BorderThickness = new Thickness(0, 0, 0, 1) };
			grid.Children.Add(border);
            Grid.SetColumn(border, 1);
            Grid.SetRow(border, 0);

			tb = new TextBlock
			{
				FontSize = fontSize,
				Text = "% iVA",
				HorizontalTextAlignment = TextAlignment.Center
			};
			border = new Border() { Child = tb, Background = sfondo, BorderBrush = colorebold, BorderThickness = new Thickness(0, 0, 0, 1) };
			grid.Children.Add(border);
            Grid.SetColumn(border, 2);
            Grid.SetRow(border, 0);

			tb = new TextBlock
			{
				FontSize = fontSize,
				Text = "Totale",
				HorizontalTextAlignment = TextAlignment.Center
			};
			border = new Border() { Child = tb, Background = sfondo, BorderBrush = colorebold, BorderThickness = new Thickness(0, 0, 0, 1) };
			grid.Children.Add(border);
            Grid.SetColumn(border, 3);
            Grid.SetRow(border, 0);

			// Each section first adds a RowDefinition and then places its cells at row,
			// incrementing it on the last cell, so row always points at the next row still to be
			// defined.
			int row = 1;

			if (doc.Cliente.RegimeFiscale == RegimeFiscale.Ordinario)
			{
				// The same sequence is walked four times, once in the loop and once by each of the
				// three Sum calls below.
				var mydettaglio = doc.GetDettaglioIVA();

				foreach (var iva in mydettaglio)
				{
					grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

					tb = new TextBlock
					{
						FontSize = fontSize,
						Text = iva.Codice,
						HorizontalTextAlignment = TextAlignment.Center,
						Padding = new Thickness(5, 3, 5, 3)
					};
					grid.Children.Add(tb);
					Grid.SetColumn(tb, 0);
					Grid.SetRow(tb, row);

					tb = new TextBlock
					{
						FontSize = fontSize,
						Text = string.Format("{0:c}", iva.Imponibile),
						HorizontalTextAlignment = TextAlignment.Right,
						Padding = new Thickness(5, 3, 5, 3)
					};
					grid.Children.Add(tb);
					Grid.SetColumn(tb, 1);
					Grid.SetRow(tb, row);

					// The rate is printed as a plain number with no percent sign or currency
					// format.
					tb = new TextBlock
					{
						FontSize = fontSize,
						Text = string.Format("{0}", iva.Percentuale),
						HorizontalTextAlignment = TextAlignment.Right,
						Padding = new Thickness(5, 3, 5, 3)
					};
					grid.Children.Add(tb);
					Grid.SetColumn(tb, 2);
					Grid.SetRow(tb, row);

					// The total is tax plus taxable amount; for example, an Imponibile of 100 with
					// an IVA of 22 prints as 122 in currency format.
					tb = new TextBlock
					{
						FontSize = fontSize,
						Text = string.Format("{0:c}", iva.IVA + iva.Imponibile),
						HorizontalTextAlignment = TextAlignment.Right,
						Padding = new Thickness(5, 3, 5, 3)
					};
					grid.Children.Add(tb);
					Grid.SetColumn(tb, 3);
					Grid.SetRow(tb, row++);
				}

				// If the breakdown is empty, the separator falls on row 1 and the totals row on
				// row 2, with every sum showing zero.
				grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

				// Fixing MinHeight and MaxHeight to 1 turns an empty Border into a one-pixel rule,
				// inset by 10 on each side across all four columns.
				border = new Border() { Background = colorebold, MinHeight = 1, MaxHeight = 1, Margin = new Thickness(10, 0, 10, 0) };
				grid.Children.Add(border);
                Grid.SetColumn(border, 0);
                Grid.SetRow(border, row++);
				Grid.SetColumnSpan(border, 4);

				grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

				tb = new TextBlock
				{
					FontSize = fontSize,
					Text = "Totale imposte",
					HorizontalTextAlignment = TextAlignment.Center
				};
				grid.Children.Add(tb);
				Grid.SetColumn(tb, 0);
				Grid.SetRow(tb, row);

				tb = new TextBlock
				{
					FontSize = fontSize,
					Text = string.Format("{0:c}", mydettaglio.Sum(o => o.Imponibile)),
					HorizontalTextAlignment = TextAlignment.Right
				};
				grid.Children.Add(tb);
				Grid.SetColumn(tb, 1);
				Grid.SetRow(tb, row);

				// In the totals row, the third column holds the summed tax amount, even though its
				// header reads as a percentage.
				tb = new TextBlock
				{
					FontSize = fontSize,
					Text = string.Format("{0:c}", mydettaglio.Sum(o => o.IVA)),
					HorizontalTextAlignment = TextAlignment.Right
				};
				grid.Children.Add(tb);
				Grid.SetColumn(tb, 2);
				Grid.SetRow(tb, row);

				tb = new TextBlock
				{
					FontSize = fontSize,
					Text = string.Format("{0:c}", mydettaglio.Sum(o => o.IVA + o.Imponibile)),
					HorizontalTextAlignment = TextAlignment.Right
				};
				grid.Children.Add(tb);
				Grid.SetColumn(tb, 3);
				Grid.SetRow(tb, row++);
			}
			else if (doc.Cliente.RegimeFiscale == RegimeFiscale.ExportMerciMonDesignato3_PrestazioniUE)
			{
				// This regime shows no amounts, only one note spanning all four columns.
				grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

				tb = new TextBlock
				{
					FontSize = fontSize,
					Text = "NON IMPONIBILE ART.41 DL 331/93 C.1 L.A.",
					HorizontalTextAlignment = TextAlignment.Center,
					Padding = new Thickness(5, 3, 5, 3)
				};
				grid.Children.Add(tb);
				Grid.SetColumn(tb, 0);
				Grid.SetRow(tb, row++);
				Grid.SetColumnSpan(tb, 4);
			}

			// The note appears only for a positive Bollo; zero or negative values add no row.
			if (doc.Bollo > 0)
			{
				// A star row takes a share of any extra height, unlike the auto rows above it.
				grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

				Paragraph paragraph = new Paragraph();

				Run run = new Run { FontSize = 10, Text = "Imposta di bollo assolta in modo virtuale ai sensi dell'Art. 15 del d.p.r. 642/1972 del DM 17/06/2014.", FontWeight = FontWeights.Bold };

				paragraph.Inlines.Add(run);

				// A RichTextBlock is used so the bold, larger run can wrap across the full span.
				RichTextBlock richTextBlock = new RichTextBlock { HorizontalTextAlignment = TextAlignment.Left };

				richTextBlock.Blocks.Add(paragraph);

				grid.Children.Add(richTextBlock);
				Grid.SetColumn(richTextBlock, 0);
				Grid.SetRow(richTextBlock, row++);
				Grid.SetColumnSpan(richTextBlock, 4);
			}

			// The last star row holds a blank cell at the current row, so it ends the table and
			// absorbs any leftover height. With two rates and a stamp, the rows run: header 0,
			// data 1–2, rule 3, totals 4, note 5, filler 6.
			grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
			tb = new TextBlock
			{
				FontSize = fontSize,
				Text = " ",
				HorizontalTextAlignment = TextAlignment.Right
			};
			grid.Children.Add(tb);
			Grid.SetColumn(tb, 0);
			Grid.SetRow(tb, row);
			
			return grid;
        }
    }
}
