/*
 * Builds the header block printed at the top of an outgoing document as a detached Grid. The grid
 * has a row of small labels, a coloured rule, a row of values and a closing rule. The document's
 * Causale decides two things: whether a fifth "destinazione" column exists, which happens only for
 * DocumentoTrasporto and Fattura, and which title block fills the first value cell. Number, date,
 * customer and destination fill the remaining cells. When the document's customer has no tax code,
 * the customer record from AppManager.Clienti is used instead.
 */
using BrivoTia.Models;
using BrivoTia.Models.Documenti;
using System;
using Windows.Storage;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace BrivoTia.UWP.Print
{
    /// <summary>
    /// Pagina da Stampare
    /// </summary>
    public sealed partial class PageToPrint : Page
    {
        /// <summary>
        /// Returns a new Grid that has no parent, so the caller must add it to the page. colorebold
        /// fills the two horizontal rules.
        /// </summary>
        internal static Grid GetIntestazioneDocumentoUscita(DocumentoUscita doc, SolidColorBrush colorebold)
        {
            Grid grid = new Grid();
            // Star widths give the first three columns one share each and the customer column two
            // shares. With four columns that is 1/5 each and 2/5 for the customer. With five
            // columns it is 1/7 each, and the customer and destination get 2/7 each.
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });
            // This condition must stay the same as the ones guarding the destination label and the
            // destination cell below. Those elements are placed in column 4, which exists only
            // when this check added it.
            if (doc.Causale == CausaleDocumentoUscita.DocumentoTrasporto || doc.Causale == CausaleDocumentoUscita.Fattura)
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });
            // The four Auto rows hold, in order, the labels, the top rule, the values and the
            // bottom rule.
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

            // Labels use size 9 and values use size 12. Every element is added first and then
            // given its row and column.
            TextBlock text = new TextBlock() { Text = "tipo di documento", FontSize = 9 };
            grid.Children.Add(text);
            Grid.SetRow(text, 0);
            Grid.SetColumn(text, 0);

            text = new TextBlock() { Text = "numero", FontSize = 9, TextAlignment = TextAlignment.Center };
            grid.Children.Add(text);
            Grid.SetRow(text, 0);
            Grid.SetColumn(text, 1);

            text = new TextBlock() { Text = "data", FontSize = 9, TextAlignment = TextAlignment.Center };
            grid.Children.Add(text);
            Grid.SetRow(text, 0);
            Grid.SetColumn(text, 2);

            text = new TextBlock() { Text = "cliente", FontSize = 9, TextAlignment = TextAlignment.Left };
            grid.Children.Add(text);
            Grid.SetRow(text, 0);
            Grid.SetColumn(text, 3);
            // spancol counts the columns so that both rules span the full width: 4 normally, or 5
            // once the destination column is added.
            int spancol = 4;
            if (doc.Causale == CausaleDocumentoUscita.DocumentoTrasporto || doc.Causale == CausaleDocumentoUscita.Fattura)
            {
                text = new TextBlock() { Text = "destinazione", FontSize = 9, TextAlignment = TextAlignment.Left };
                grid.Children.Add(text);
                Grid.SetRow(text, 0);
                Grid.SetColumn(text, 4);
                spancol++;
            }
            // The rule is a 2-pixel-high Border filled with the given brush and stretched across
            // all columns of row 1.
            Border border = new Border()
            {
                Background = colorebold,
                Height = 2,
                HorizontalAlignment = HorizontalAlignment.Stretch,
            };
            grid.Children.Add(border);
            Grid.SetColumn(border, 0);
            Grid.SetRow(border, 1);
            Grid.SetColumnSpan(border, spancol);

            // The title cell in row 2, column 0, depends on the causale. Only the four values
            // tested here produce a title; any other causale leaves the cell empty.
            if (doc.Causale == CausaleDocumentoUscita.DocumentoTrasporto) // documento di trasporto
            {
                Paragraph paragraph = new Paragraph();
                // Each "\r" in the run text separates lines inside the single paragraph, so the
                // title prints on two lines.
                Run run = new Run() { FontSize = 12, Text = "Documento\rdi trasporto", FontWeight = FontWeights.Bold };
                paragraph.Inlines.Add(run);
                run = new Run() { FontSize = 9, Text = "\r\rcausale del trasporto:\r" };
                paragraph.Inlines.Add(run);
                // The transport reason is the shipping annotations when they are present. If
                // DatiSpedizione is null or its Annotazioni is null or empty, "Vendita" is printed
                // instead.
                run = string.IsNullOrEmpty(doc.DatiSpedizione?.Annotazioni) ? new Run() { FontSize = 12, Text = "Vendita", FontWeight = FontWeights.Bold } : new Run() { FontSize = 12, Text = doc.DatiSpedizione.Annotazioni, FontWeight = FontWeights.Bold };
                paragraph.Inlines.Add(run);
                RichTextBlock rtf = new RichTextBlock()
                {
                    HorizontalTextAlignment = TextAlignment.Left,
                };
                rtf.Blocks.Add(paragraph);
                grid.Children.Add(rtf);
                Grid.SetColumn(rtf, 0);
                Grid.SetRow(rtf, 2);
            }
            else if (doc.Causale == CausaleDocumentoUscita.Fattura) // fattura
            {
                Paragraph paragraph = new Paragraph();
                Run run = new Run() { FontSize = 12, Text = "FATTURA", FontWeight = FontWeights.Bold };
                paragraph.Inlines.Add(run);
                // A plain invoice uses the same transport-reason label as the transport document
                // but always prints "Vendita" and ignores the annotations.
                run = new Run() { FontSize = 9, Text = "\r\rcausale del trasporto:\r" };
                paragraph.Inlines.Add(run);
                run = new Run() { FontSize = 12, Text = "Vendita", FontWeight = FontWeights.Bold };
                paragraph.Inlines.Add(run);
                RichTextBlock rtf = new RichTextBlock()
                {
                    HorizontalTextAlignment = TextAlignment.Left,
                };
                rtf.Blocks.Add(paragraph);
                grid.Children.Add(rtf);
                Grid.SetColumn(rtf, 0);
                Grid.SetRow(rtf, 2);
            }
            else if (doc.Causale == CausaleDocumentoUscita.FatturaAccompagnatoria) // fattura accompagnatoria
            {
                Paragraph paragraph = new Paragraph();
                Run run = new Run() { FontSize = 12, Text = "FATTURA", FontWeight = FontWeights.Bold };
                paragraph.Inlines.Add(run);
                // An accompanying invoice uses the shorter "causale:" label and gets no
                // destination column.
                run = new Run() { FontSize = 9, Text = "\r\rcausale:\r" };
                paragraph.Inlines.Add(run);
                run = new Run() { FontSize = 12, Text = "Vendita", FontWeight = FontWeights.Bold };
                paragraph.Inlines.Add(run);
                RichTextBlock rtf = new RichTextBlock()
                {
                    HorizontalTextAlignment = TextAlignment.Left,
                };
                rtf.Blocks.Add(paragraph);
                grid.Children.Add(rtf);
                Grid.SetColumn(rtf, 0);
                Grid.SetRow(rtf, 2);
            }
            else if (doc.Causale == CausaleDocumentoUscita.NotaCredito) // nota di credito
            {
                Paragraph paragraph = new Paragraph();
                Run run = new Run() { FontSize = 12, Text = "NOTA DI CREDITO", FontWeight = FontWeights.Bold };
                paragraph.Inlines.Add(run);
                // A credit note lists the return reference and the return reason instead of a
                // causale. A null value leaves only the label text, because string concatenation
                // treats null as empty.
                run = new Run() { FontSize = 9, Text = "\r\rrif.: " + doc.RiferimentiReso };
                paragraph.Inlines.Add(run);
                run = new Run() { FontSize = 9, Text = "\rcausa reso: " + doc.CausaReso };
                paragraph.Inlines.Add(run);
                RichTextBlock rtf = new RichTextBlock()
                {
                    HorizontalTextAlignment = TextAlignment.Left,
                };
                rtf.Blocks.Add(paragraph);
                grid.Children.Add(rtf);
                Grid.SetColumn(rtf, 0);
                Grid.SetRow(rtf, 2);
            }
            // The number and the date are placed in columns 1 and 2 for every causale.
            TextBlock text_numero = new TextBlock() { Text = doc.NumeroDocumento, TextAlignment = TextAlignment.Center, FontSize = 12, FontWeight = FontWeights.Bold };
            grid.Children.Add(text_numero);
            Grid.SetColumn(text_numero, 1);
            Grid.SetRow(text_numero, 2);

            // "{0:d}" formats the date with the current culture's short date pattern.
            TextBlock text_data = new TextBlock() { Text = string.Format("{0:d}", doc.Data), TextAlignment = TextAlignment.Center, FontSize = 12, FontWeight = FontWeights.Bold };
            grid.Children.Add(text_data);
            Grid.SetColumn(text_data, 2);
            Grid.SetRow(text_data, 2);

            // Without a customer, column 3 of the value row stays empty.
            if (doc.Cliente != null)
            {
                // Leading zeros are dropped from the customer code, so "000123" prints as "(123)".
                // A code made only of zeros becomes empty and prints as "()".
                var codice = doc.Cliente.CodiceCliente.TrimStart('0');

                Paragraph paragraph_cliente = new Paragraph();
                paragraph_cliente.Inlines.Add(new Run { Text = $"{doc.Cliente.Text.ToUpper()} ({codice})", FontSize = 12, FontWeight = FontWeights.Bold });
                paragraph_cliente.Inlines.Add(new Run { Text = $"\r{doc.Cliente.Indirizzo}", FontSize = 12 });
                paragraph_cliente.Inlines.Add(new Run { Text = $"\r{doc.Cliente.CAP} {doc.Cliente.Citta} ({doc.Cliente.Provincia})- {doc.Cliente.Paese}", FontSize = 12 });
                // The VAT line is omitted when the VAT number is empty or is eleven zeros.
                if (!string.IsNullOrEmpty(doc.Cliente.PartitaIVA) && doc.Cliente.PartitaIVA != "00000000000")
                    paragraph_cliente.Inlines.Add(new Run { Text = $"\rP.IVA {doc.Cliente.PartitaIVA.ToUpper()}", FontSize = 12 });
                // The tax code comes from the document's own copy of the customer when it is
                // filled in.
                if (!string.IsNullOrEmpty(doc.Cliente.CodiceFiscale))
                {
                    paragraph_cliente.Inlines.Add(new Run { Text = $"\rC.F. {doc.Cliente.CodiceFiscale.ToUpper()}", FontSize = 12 });
                }
                else
                {
                    // Otherwise the customer is looked up by Id. A tax code is printed only if
                    // that record is found and has a non-empty tax code.
                    var clie = AppManager.Clienti.GetItem(doc.Cliente.Id);
                    if (clie != null && !string.IsNullOrEmpty(clie.CodiceFiscale))
                        paragraph_cliente.Inlines.Add(new Run { Text = $"\rC.F. {clie.CodiceFiscale.ToUpper()}", FontSize = 12 });
                }

                // The customer block goes in column 3 of the value row.
                RichTextBlock rtf_cliente = new RichTextBlock()
                {
                    HorizontalTextAlignment = TextAlignment.Left,
                };
                rtf_cliente.Blocks.Add(paragraph_cliente);
                grid.Children.Add(rtf_cliente);
                Grid.SetColumn(rtf_cliente, 3);
                Grid.SetRow(rtf_cliente, 2);
            }
            // The destination cell goes in column 4, which this same condition created earlier.
            if (doc.Causale == CausaleDocumentoUscita.DocumentoTrasporto || doc.Causale == CausaleDocumentoUscita.Fattura)
            {
                Paragraph paragraph = new Paragraph();
                // The full destination address prints only when a shipping destination exists and
                // its name is not "sede", compared in lower case. A null Nome also passes this
                // check and prints as an empty first line.
                if ((doc.DatiSpedizione?.Spedizione != null) && doc.DatiSpedizione.Spedizione.Nome?.ToLower() != "sede")
                {
                    paragraph.Inlines.Add(new Run { Text = $"{ doc.DatiSpedizione.Spedizione.Nome ?? ""}", FontSize = 12 });
                    paragraph.Inlines.Add(new Run { Text = $"\r{doc.DatiSpedizione.Spedizione.Indirizzo}", FontSize = 12 });
                    paragraph.Inlines.Add(new Run { Text = $"\r{doc.DatiSpedizione.Spedizione.CAP} {doc.DatiSpedizione.Spedizione.Citta} ({doc.DatiSpedizione.Spedizione.Provincia}) - {doc.DatiSpedizione.Spedizione.Paese}", FontSize = 12 });
                }
                else
                     paragraph.Inlines.Add(new Run { Text = $"IDEM" });
                RichTextBlock rtf = new RichTextBlock()
                {
                    HorizontalTextAlignment = TextAlignment.Left,
                };
                rtf.Blocks.Add(paragraph);
                grid.Children.Add(rtf);
                Grid.SetColumn(rtf, 4);
                Grid.SetRow(rtf, 2);
            }

            // The closing rule in row 3 uses the same span as the first rule, so both match the
            // grid's width.
            border = new Border()
            {
                Background = colorebold,
                Height = 2,
                HorizontalAlignment = HorizontalAlignment.Stretch,
            };
            grid.Children.Add(border);
            Grid.SetColumn(border, 0);
            Grid.SetRow(border, 3);
            Grid.SetColumnSpan(border, spancol);

            // The grid is returned unmeasured, and its height follows the Auto rows once the
            // caller lays it out.
            return grid;
        }
    }
}
