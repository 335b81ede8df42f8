/*
 * Builds the transport section of a printed outgoing document as a framed XAML grid of three rows
 * and seven columns. The static method reads the shipping data in the document's DatiSpedizione
 * and turns each field into a small label followed by a larger value inside a RichTextBlock. Each
 * RichTextBlock is wrapped in a Border and placed in a grid cell. The wide rightmost column holds
 * the driver, recipient and carrier signature captions, one per row, and the caller's colorebold
 * brush draws every border and caption.
 */
using BrivoTia.Classi.Pedina;
using BrivoTia.Funzioni;
using BrivoTia.Models;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

namespace BrivoTia.UWP.Print
{
    public sealed partial class PageToPrint : Page
    {
        /// <summary>
        /// Returns a new grid on each call. Only Vettore is null-guarded, so doc and
        /// doc.DatiSpedizione must be non-null or the first value read throws.
        /// </summary>
        internal static Grid GetTrasporto(Models.Documenti.DocumentoUscita doc, SolidColorBrush colorebold, SolidColorBrush sfondo)
        {
            // Horizontal padding of 5 on each side keeps text off the outer frame, and the
            // one-pixel frame closes the whole block so inner cells only need bottom and left
            // lines.
            var g = new Grid() { Padding = new Thickness(5, 0, 5, 0),
                BorderBrush = colorebold,
                BorderThickness = new Thickness(1, 1, 1, 1)
            };
            // Six equal star columns hold the data fields, and the seventh has weight 3. With a
            // total weight of 9, each data column gets one ninth of the width and the signature
            // column a third.
            g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star) });
            // Auto height lets each row grow to the tallest cell in it, so wrapped annotations
            // push the row down rather than clipping.
            g.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

            var textfirmaconducente = new TextBlock() { Text = "Firma Conducente", FontSize = 10, Foreground = colorebold };
            // A left edge separates the signature column from the data columns, and a bottom edge
            // separates it from the next signature caption.
            var bordofirmaconducente = new Border() { BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 1), Child = textfirmaconducente };
            g.Children.Add(bordofirmaconducente);
            Grid.SetColumn(bordofirmaconducente, 6);
            Grid.SetRow(bordofirmaconducente, 0);


            // Each data cell follows the same pattern: an 8pt normal label ending in "\r" so the
            // value starts on its own line, then a 10pt bold value. Interpolation renders a null
            // value as empty text.
            var p2 = new Paragraph();
            p2.Inlines.Add(new Run() { FontSize = 8, Text = "trasporto a mezzo:\r", FontWeight = Windows.UI.Text.FontWeights.Normal });
            p2.Inlines.Add(new Run() { FontSize = 10, Text = $"{doc.DatiSpedizione.Trasporto}", FontWeight = Windows.UI.Text.FontWeights.Bold });
            var b1 = new RichTextBlock() { HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left };
            b1.Blocks.Add(p2);
            // A bottom-only border draws the line under the cell, and no vertical dividers are
            // drawn between data cells.
            var bordo1 = new Border() { BorderBrush = colorebold, BorderThickness = new Thickness(0, 0, 0, 1), Child = b1 };
            g.Children.Add(bordo1);
            Grid.SetColumn(bordo1, 0);
            Grid.SetRow(bordo1, 0);

            var p3 = new Paragraph();
            p3.Inlines.Add(new Run() { FontSize = 8, Text = "porto:\r", FontWeight = Windows.UI.Text.FontWeights.Normal });
            p3.Inlines.Add(new Run() { FontSize = 10, Text = $"{doc.DatiSpedizione.Porto}", FontWeight = Windows.UI.Text.FontWeights.Bold });
            var b2 = new RichTextBlock() { HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left };
            b2.Blocks.Add(p3);
            var bordo2 = new Border() { BorderBrush = colorebold, BorderThickness = new Thickness(0, 0, 0, 1), Child = b2 };
            g.Children.Add(bordo2);
            Grid.SetColumn(bordo2, 1);
            Grid.SetRow(bordo2, 0);

            var p4 = new Paragraph();
            // This label ends with a space instead of "\r", so the value stays on the same line as
            // the label, unlike the other cells.
            p4.Inlines.Add(new Run() { FontSize = 8, Text = "aspetto esteriore: ", FontWeight = Windows.UI.Text.FontWeights.Normal });
            p4.Inlines.Add(new Run() { FontSize = 10, Text = $"{doc.DatiSpedizione.AspettoEsteriore}", FontWeight = Windows.UI.Text.FontWeights.Bold });
            var b3 = new RichTextBlock() { HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left };
            b3.Blocks.Add(p4);
            var bordo3 = new Border() { BorderBrush = colorebold, BorderThickness = new Thickness(0, 0, 0, 1), Child = b3 };
            g.Children.Add(bordo3);
            Grid.SetColumn(bordo3, 2);
            Grid.SetRow(bordo3, 0);

            var p5 = new Paragraph();
            p5.Inlines.Add(new Run() { FontSize = 8, Text = "numero colli:\r", FontWeight = Windows.UI.Text.FontWeights.Normal });
            p5.Inlines.Add(new Run() { FontSize = 10, Text = $"{doc.DatiSpedizione.NumeroColli}", FontWeight = Windows.UI.Text.FontWeights.Bold });
            var b4 = new RichTextBlock() { HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left };
            b4.Blocks.Add(p5);
            var bordo4 = new Border() { BorderBrush = colorebold, BorderThickness = new Thickness(0, 0, 0, 1), Child = b4 };
            g.Children.Add(bordo4);
            Grid.SetColumn(bordo4, 3);
            Grid.SetRow(bordo4, 0);

            var p6 = new Paragraph();
            p6.Inlines.Add(new Run() { FontSize = 8, Text = "peso netto:\r", FontWeight = Windows.UI.Text.FontWeights.Normal });
            p6.Inlines.Add(new Run() { FontSize = 10, Text = $"{doc.DatiSpedizione.PesoNetto}", FontWeight = Windows.UI.Text.FontWeights.Bold });
            var b5 = new RichTextBlock() { HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left };
            b5.Blocks.Add(p6);
            var bordo5 = new Border() { BorderBrush = colorebold, BorderThickness = new Thickness(0, 0, 0, 1), Child = b5 };
            g.Children.Add(bordo5);
            Grid.SetColumn(bordo5, 4);
            Grid.SetRow(bordo5, 0);

            var p7 = new Paragraph();
            p7.Inlines.Add(new Run() { FontSize = 8, Text = "peso lordo:\r", FontWeight = Windows.UI.Text.FontWeights.Normal });
            p7.Inlines.Add(new Run() { FontSize = 10, Text = $"{doc.DatiSpedizione.PesoLordo}", FontWeight = Windows.UI.Text.FontWeights.Bold });
            var b6 = new RichTextBlock() { HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left };
            b6.Blocks.Add(p7);
            var bordo6 = new Border() { BorderBrush = colorebold, BorderThickness = new Thickness(0, 0, 0, 1), Child = b6 };
            g.Children.Add(bordo6);
            Grid.SetColumn(bordo6, 5);
            Grid.SetRow(bordo6, 0);
            // secondo giro
            g.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

            var textfirmadestinatario = new TextBlock() { Text = "Firma Destinatario", FontSize = 10, Foreground = colorebold };
            // Uses the same left and bottom edges as the driver caption, so the second row lines
            // up with the first.
            var bordofirmadestinatario = new Border() { BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 1), Child = textfirmadestinatario };
            g.Children.Add(bordofirmadestinatario);
            Grid.SetColumn(bordofirmadestinatario, 6);
            Grid.SetRow(bordofirmadestinatario, 1);

            var p8 = new Paragraph();
            p8.Inlines.Add(new Run() { FontSize = 8, Text = "annotazioni:\r", FontWeight = Windows.UI.Text.FontWeights.Normal });
            p8.Inlines.Add(new Run() { FontSize = 10, Text = $"{doc.DatiSpedizione.Annotazioni}", FontWeight = Windows.UI.Text.FontWeights.Bold });
            var b7 = new RichTextBlock() { HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left };
            b7.Blocks.Add(p8);
            var bordo7 = new Border() { BorderBrush = colorebold, BorderThickness = new Thickness(0, 0, 0, 1), Child = b7 };
            g.Children.Add(bordo7);
            Grid.SetColumn(bordo7, 0);
            Grid.SetRow(bordo7, 1);
            // Annotations span columns 0 to 3, four of the six data columns, leaving columns 4 and
            // 5 for the transport date and time.
            Grid.SetColumnSpan(bordo7, 4);

            var p9 = new Paragraph();
            p9.Inlines.Add(new Run() { FontSize = 8, Text = "data e ora trasporto:\r", FontWeight = Windows.UI.Text.FontWeights.Normal });
            // Takes the date part of DataRitiro, dropping any time it carries, then adds
            // OraRitiro. For example, a pickup day with OraRitiro of 14:30 prints that day at
            // 14:30. The "g" format gives a short date and short time in the current culture.
            p9.Inlines.Add(new Run() { FontSize = 10, Text = $"{doc.DatiSpedizione.DataRitiro.Date.Add(doc.DatiSpedizione.OraRitiro):g}", FontWeight = Windows.UI.Text.FontWeights.Bold });
            // This cell is centred, unlike the left-aligned cells around it.
            var b9 = new RichTextBlock() { HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Center };
            b9.Blocks.Add(p9);
            var bordo9 = new Border() { BorderBrush = colorebold, BorderThickness = new Thickness(0, 0, 0, 1), Child = b9 };
            g.Children.Add(bordo9);
            Grid.SetColumn(bordo9, 4);
            Grid.SetRow(bordo9, 1);
            // Spans columns 4 and 5, so together with the annotations it fills all six data
            // columns of the second row.
            Grid.SetColumnSpan(bordo9, 2);

            // terzo giro
            g.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

            var textfirmavettore = new TextBlock() { Text = "Firma Vettore", FontSize = 10, Foreground = colorebold };
            // Left edge only, because the outer grid frame already closes the bottom of the last
            // row.
            var bordofirmavettore = new Border() { BorderBrush = colorebold, BorderThickness = new Thickness(1, 0, 0, 0), Child = textfirmavettore };
            g.Children.Add(bordofirmavettore);
            Grid.SetColumn(bordofirmavettore, 6);
            Grid.SetRow(bordofirmavettore, 2);

            var p10 = new Paragraph();
            p10.Inlines.Add(new Run() { FontSize = 8, Text = "vettore:\r", FontWeight = Windows.UI.Text.FontWeights.Normal });
            // A missing Vettore prints a single space instead of its Description, and this value
            // uses normal weight rather than bold, unlike the other values.
            p10.Inlines.Add(new Run() { FontSize = 10, Text = $"{doc.DatiSpedizione.Vettore?.Description ?? " "}", FontWeight = Windows.UI.Text.FontWeights.Normal });
            var b10 = new RichTextBlock() { HorizontalTextAlignment = Windows.UI.Xaml.TextAlignment.Left };
            b10.Blocks.Add(p10);
            // Zero thickness leaves no line under the carrier, because this last row sits directly
            // on the grid's outer frame.
            var bordo10 = new Border() { BorderBrush = colorebold, BorderThickness = new Thickness(0, 0, 0, 0), Child = b10 };
            g.Children.Add(bordo10);
            Grid.SetColumn(bordo10, 0);
            Grid.SetRow(bordo10, 2);
            // Spans all six data columns, so the carrier name can use the full width left of the
            // signature column.
            Grid.SetColumnSpan(bordo10, 6);

            // The grid is not yet attached to any page, so the caller must add it to the print
            // layout.
            return g;
        }

    }

}
