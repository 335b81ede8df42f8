/*
 * Lays out an outgoing document as one or more printable UWP grid pages and stores them in
 * _elementsstoPrint, with a PDF file name in _nomedoc. Stampa builds each page from headers chosen
 * by the document's Causale. It then fills a rows table from lots, referenced delivery notes or
 * services, measuring against a fixed page size after every row. When the table would overflow,
 * the page is closed with a continuation note and a page number, and a new page with the same
 * headers is started. Only the last page gets the totals, the transport block and the legal note.
 */
using BrivoTia.UWP.Print;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrivoTia.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Colors = Windows.UI.Colors;
using ColumnDefinition = Windows.UI.Xaml.Controls.ColumnDefinition;
using Grid = Windows.UI.Xaml.Controls.Grid;
using RowDefinition = Windows.UI.Xaml.Controls.RowDefinition;
using SolidColorBrush = Windows.UI.Xaml.Media.SolidColorBrush;
using TextBlock = Windows.UI.Xaml.Controls.TextBlock;
using BrivoTia;

namespace BrivoTia.UWP
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class PrintPage : ContentPage, IStampa
	{
		/// <summary>
		/// Returns true on every path, including ignored documents and caught exceptions, so the
		/// result does not tell whether pages were built; _elementsstoPrint shows that.
		/// </summary>
		public async Task<bool> Stampa(Models.Documenti.DocumentoBase item)
		{
			try
			{
				// The per-call state is reset first, so pages or a file name from an earlier call
				// never mix into this one; an ignored document therefore leaves _elementsstoPrint
				// empty and _nomedoc null.
				landscape = false;
				primavolta = false;
				_nomedoc = null;
				AppManager.Logger.Log(LogLevel.Debug, "StampaPage", "Enter Stampa");
				_elementsstoPrint.Clear();
				bool completo = false;
				// The exact runtime type is compared, so a subclass of DocumentoUscita is ignored
				// here as well as unrelated document types.
				if (item.GetType() != typeof(Models.Documenti.DocumentoUscita))
				{
					return true;
				}
				Models.Documenti.DocumentoUscita doc = item as Models.Documenti.DocumentoUscita;
				if (doc == null)
				{
					return(true);
				}
				// Date parts are not zero-padded, so month 3 yields "3" rather than "03", and the
				// document number follows a dot before the extension.
				_nomedoc = $"{doc.Causale.ToString().SplitCamelCase()}-{doc.Data.Year}-{doc.Data.Month}-{doc.Data.Day}.{doc.Numero}.pdf";
				_numcopie = 1;

				SolidColorBrush headerBackground = new SolidColorBrush(Colors.DarkGray);
				SolidColorBrush lottiBackgroundEven = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 240, 240, 240));
				SolidColorBrush lottiBackgroundOdd = new SolidColorBrush(Colors.White);

				// The company settings are written into the passed document itself, so the
				// caller's object is changed before any header reads it.
				doc.Fornitore = AppManager.Impostazioni.GetImpostazione<Models.Fornitore>("AZIENDA");
				// Each page is a single star-width column, and every block is stacked as its own
				// row; rig holds the next free row index.
				Grid page = new Grid() { Padding = new Windows.UI.Xaml.Thickness(30,30,30,40), RowSpacing = 8 };
				page.ColumnDefinitions.Add(new ColumnDefinition() { Width = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Star) });

				int rig = 0;
				// Ricevuta fiscale gets the general header plus its own header. Corrispettivo
				// elettronico gets no header at all. Every other causale gets the general and
				// outgoing-document headers, plus a sub-header for three causali. The same choice
				// is repeated whenever a new page is started.
				if (doc.Causale == CausaleDocumentoUscita.RicevutaFiscale)
				{
					page.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
					var intestazioneRF = PageToPrint.GetIntestazione(doc, headerBackground);
					page.Children.Add(intestazioneRF);
					Windows.UI.Xaml.Controls.Grid.SetColumn(intestazioneRF, 0);
					Windows.UI.Xaml.Controls.Grid.SetRow(intestazioneRF, rig++);
					page.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
					var intestazione = PageToPrint.GetIntestazioneRicevutaFiscale(doc, headerBackground);
					page.Children.Add(intestazione);
					Windows.UI.Xaml.Controls.Grid.SetColumn(intestazione, 0);
					Windows.UI.Xaml.Controls.Grid.SetRow(intestazione, rig++);
					intestazioneRF = null;
					intestazione = null;
				}
				else if (doc.Causale != CausaleDocumentoUscita.CorrispettivoElettronico)
				{
					page.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
					var intestazione = PageToPrint.GetIntestazione(doc, headerBackground);
					page.Children.Add(intestazione);
					Windows.UI.Xaml.Controls.Grid.SetColumn(intestazione, 0);
					Windows.UI.Xaml.Controls.Grid.SetRow(intestazione, rig++);
					page.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
					var intestazioneDU = PageToPrint.GetIntestazioneDocumentoUscita(doc, headerBackground);
					page.Children.Add(intestazioneDU);
					Windows.UI.Xaml.Controls.Grid.SetColumn(intestazioneDU, 0);
					Windows.UI.Xaml.Controls.Grid.SetRow(intestazioneDU, rig++);
					if (doc.Causale == CausaleDocumentoUscita.BuonoConsegna || doc.Causale == CausaleDocumentoUscita.FatturaAccompagnatoria || doc.Causale == CausaleDocumentoUscita.FatturaDifferita)
					{
						page.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
						var sottoIntestazione = PageToPrint.GetSottointestazione(doc, headerBackground);
						page.Children.Add(sottoIntestazione);
						Windows.UI.Xaml.Controls.Grid.SetColumn(sottoIntestazione, 0);
						Windows.UI.Xaml.Controls.Grid.SetRow(sottoIntestazione, rig++);
						sottoIntestazione = null;
					}
					intestazione = null;
					intestazioneDU = null;
				}
				// This is the fixed page size used for all measuring; each block measured against
				// it reports its height in DesiredSize.
				var sizepage = new Windows.Foundation.Size(760, 1056);
				page.Measure(sizepage);
				// heightDispo starts as the room left after the headers. The totals, transport
				// block, legal note and bottom padding are then taken off, because all of them
				// must fit below the rows on the last page.
				double heightDispo = sizepage.Height - page.DesiredSize.Height;
				Grid footer = PageToPrint.GetTotali(doc, headerBackground, lottiBackgroundEven);
				footer.Measure(sizepage);
				heightDispo -= footer.DesiredSize.Height;
				// An empty grid keeps the variable assigned when the transport block does not
				// apply; it is placed on the page only under the same condition near the end.
				Grid trasporto = new Grid();
				if (!doc.IsServizio && (doc.Causale == CausaleDocumentoUscita.FatturaImmediata || doc.Causale == CausaleDocumentoUscita.BuonoConsegna))
				{
					trasporto = PageToPrint.GetTrasporto(doc, headerBackground, lottiBackgroundEven);
					trasporto.Measure(sizepage);
					heightDispo -= trasporto.DesiredSize.Height;
				}
				Grid dicitura = new Grid();
				if (doc.Causale != CausaleDocumentoUscita.RicevutaFiscale && doc.Causale != CausaleDocumentoUscita.CorrispettivoElettronico && !doc.IsServizio)
				{
					dicitura = PageToPrint.GetDicitura(headerBackground);
					dicitura.Measure(sizepage);
					heightDispo -= dicitura.DesiredSize.Height;
				}
				// With headers of 300, totals of 150, transport of 100 and a legal note of 50,
				// heightDispo ends at 1056 - 300 - 150 - 100 - 50 - 30 = 426 for the rows table.
				heightDispo -= 30; //padding bottom
				// The rows table gets its column header first, and rigaContent starts at the
				// header's row count so each AddLotto row lands below it. completo is false here
				// and is never changed.
				Grid tableContent = new Grid();
				bool lottoEven = false;
				PageToPrint.AddHeaderLotti(doc, tableContent, headerBackground, lottiBackgroundEven, completo);
				int rigaContent = tableContent.RowDefinitions.Count;

				List<Models.LottoOrdinato> elementoDaStampare = new List<Models.LottoOrdinato>();
				// For a fattura accompagnatoria, each referenced delivery note found through
				// AppManager.DDTUscita becomes a marker row with Id "ddt", followed by the lots
				// whose IdOperazione equals that note's Id. Lots not tied to a found note are left
				// out, and notes that are not found add nothing.
				if(doc.Causale == CausaleDocumentoUscita.FatturaAccompagnatoria)
				{
					foreach (var riferimento in doc.Riferiti)
					{
						Models.Documenti.DocumentoUscita d = AppManager.DDTUscita.GetItem(riferimento);
						if (d != null)
						{
							// The date uses the standard short date format of the current culture.
							Models.LottoOrdinato riferito = new Models.LottoOrdinato { Id = "ddt", Description = $"D.d.t. n. {d.NumeroDocumento} del {d.Data:d}" };
							elementoDaStampare.Add(riferito);
							var lottiRif = doc.LottiOrdinati.Where(x => x.IdOperazione == d.Id);
							elementoDaStampare.AddRange(lottiRif);
							riferito = null;
							lottiRif = null;
						}
						d = null;
					}
				}
				else if (doc.IsServizio)
				{
					foreach(Models.Servizio serv in doc.Servizi)
					{
						// Services are wrapped as LottoOrdinato so the same row code prints them;
						// the VAT code travels in IdOperazione and Id is empty.
						elementoDaStampare.Add(new Models.LottoOrdinato() { Description=serv.Descrizione, Text = serv.Codice, Prezzo=serv.Prezzo, NumeroColli=serv.Quanto, Netto= serv.Imponibile, Id = "", IdOperazione=serv.CodiceIVA.Codice});
					}
				}
				else
					elementoDaStampare.AddRange(doc.LottiOrdinati);

				// One pass more than there are rows, so the overflow test also runs after the last
				// row is added.
				for (int i = 0; i <= elementoDaStampare.Count; i++)
				{
					// On the extra pass i equals Count and this yields null; the row itself is
					// only added further down, when i is in range.
					Models.LottoOrdinato l = elementoDaStampare.ElementAtOrDefault(i);
					tableContent.Measure(sizepage);

					// The measured height is compared with room that still reserves the end
					// blocks. Exceeding it means those blocks cannot follow on this page, so the
					// page becomes a continuation page.
					if (tableContent.DesiredSize.Height > heightDispo)
					{
						// Room is recomputed without the end-block reservation, because a
						// continuation page carries none of them. For example, with headers of 300
						// and a table of 600, 156 remain, which is above 90, so another row is
						// tried.
						heightDispo = sizepage.Height - page.DesiredSize.Height - tableContent.DesiredSize.Height;
						// When the overflow is found on the extra pass, i already equals Count. No
						// row is added, and the end blocks move to a new page that holds only
						// headers and an empty table.
						while (heightDispo > 90 && i < elementoDaStampare.Count)
						{
							l = elementoDaStampare[i];
							if (lottoEven)
								PageToPrint.AddLotto(doc, l, tableContent, rigaContent++, headerBackground, lottiBackgroundEven, completo);
							else
								PageToPrint.AddLotto(doc, l, tableContent, rigaContent++, headerBackground, lottiBackgroundOdd, completo);
							lottoEven = !lottoEven;
							// i advances here, so after this loop it points at the first row not
							// yet placed. The check further down adds that row to the new page,
							// and the outer loop's own increment then moves past it.
							i++;
							tableContent.Measure(sizepage);
							heightDispo = sizepage.Height - page.DesiredSize.Height - tableContent.DesiredSize.Height;
						}
						// The table is closed after its last row and given a star-height row, so
						// it fills the space left on the page.
						PageToPrint.AddFooterLotti(tableContent, rigaContent, headerBackground);
						page.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Star) });
						page.Children.Add(tableContent);
						Windows.UI.Xaml.Controls.Grid.SetColumn(tableContent, 0);
						Windows.UI.Xaml.Controls.Grid.SetRow(tableContent, rig++);

						page.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
						TextBlock con = new TextBlock() { Text="continua nella pagina successiva ...",FontSize = 8, TextAlignment = Windows.UI.Xaml.TextAlignment.Right, Foreground = new SolidColorBrush(Colors.Red) };
						page.Children.Add(con);
						Windows.UI.Xaml.Controls.Grid.SetColumn(con, 0);
						Windows.UI.Xaml.Controls.Grid.SetRow(con, rig++);
						page.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
						// The page number is one more than the pages already stored. It sits in
						// the last row without advancing rig, because rig is reset for the next
						// page.
						TextBlock pa = new TextBlock() { Text = $"Pag. {_elementsstoPrint.Count + 1}",FontSize=10, TextAlignment = Windows.UI.Xaml.TextAlignment.Right, VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Bottom };
						page.Children.Add(pa);
						Windows.UI.Xaml.Controls.Grid.SetColumn(pa, 0);
						Windows.UI.Xaml.Controls.Grid.SetRow(pa, rig);
						// The finished page is stored and replaced by a new grid; the lines that
						// follow rebuild the same headers and space reservations as at the start.
						_elementsstoPrint.Add(page);
						page = new Grid() { Padding = new Windows.UI.Xaml.Thickness(30, 30, 30, 40), RowSpacing = 8 };
						page.ColumnDefinitions.Add(new ColumnDefinition() { Width = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Star) });

						rig = 0;
						if (doc.Causale == CausaleDocumentoUscita.RicevutaFiscale)
						{
							page.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
							var intestazioneRF = PageToPrint.GetIntestazione(doc, headerBackground);
							page.Children.Add(intestazioneRF);
							Windows.UI.Xaml.Controls.Grid.SetColumn(intestazioneRF, 0);
							Windows.UI.Xaml.Controls.Grid.SetRow(intestazioneRF, rig++);
							page.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
							var intestazione = PageToPrint.GetIntestazioneRicevutaFiscale(doc, headerBackground);
							page.Children.Add(intestazione);
							Windows.UI.Xaml.Controls.Grid.SetColumn(intestazione, 0);
							Windows.UI.Xaml.Controls.Grid.SetRow(intestazione, rig++);
							intestazioneRF = null;
							intestazione = null;
						}
						else if (doc.Causale != CausaleDocumentoUscita.CorrispettivoElettronico)
						{
							page.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
							var intestazione = PageToPrint.GetIntestazione(doc, headerBackground);
							page.Children.Add(intestazione);
							Windows.UI.Xaml.Controls.Grid.SetColumn(intestazione, 0);
							Windows.UI.Xaml.Controls.Grid.SetRow(intestazione, rig++);
							page.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
							var intestazioneDU = PageToPrint.GetIntestazioneDocumentoUscita(doc, headerBackground);
							page.Children.Add(intestazioneDU);
							Windows.UI.Xaml.Controls.Grid.SetColumn(intestazioneDU, 0);
							Windows.UI.Xaml.Controls.Grid.SetRow(intestazioneDU, rig++);
							if (doc.Causale == CausaleDocumentoUscita.BuonoConsegna || doc.Causale == CausaleDocumentoUscita.FatturaAccompagnatoria || doc.Causale == CausaleDocumentoUscita.FatturaDifferita)
							{
								page.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
								var sottoIntestazione = PageToPrint.GetSottointestazione(doc, headerBackground);
								page.Children.Add(sottoIntestazione);
								Windows.UI.Xaml.Controls.Grid.SetColumn(sottoIntestazione, 0);
								Windows.UI.Xaml.Controls.Grid.SetRow(sottoIntestazione, rig++);
								sottoIntestazione = null;
							}
							intestazione = null;
							intestazioneDU = null;
						}
						// The new page is measured again because its header height decides the
						// room left for rows on it.
						page.Measure(sizepage);
						heightDispo = sizepage.Height - page.DesiredSize.Height;
						footer = PageToPrint.GetTotali(doc, headerBackground, lottiBackgroundEven);
						footer.Measure(sizepage);
						heightDispo -= footer.DesiredSize.Height;
						trasporto = new Grid();
						if (!doc.IsServizio && (doc.Causale == CausaleDocumentoUscita.FatturaImmediata || doc.Causale == CausaleDocumentoUscita.BuonoConsegna))
						{
							trasporto = PageToPrint.GetTrasporto(doc, headerBackground, lottiBackgroundEven);
							trasporto.Measure(sizepage);
							heightDispo -= trasporto.DesiredSize.Height;
						}
						if (!doc.IsServizio && doc.Causale != CausaleDocumentoUscita.RicevutaFiscale && doc.Causale != CausaleDocumentoUscita.CorrispettivoElettronico)
						{
							dicitura = PageToPrint.GetDicitura(headerBackground);
							dicitura.Measure(sizepage);
							heightDispo -= dicitura.DesiredSize.Height;
						}
						heightDispo -= 30; //padding bottom
						tableContent = new Grid();
						// Striping restarts on each page, so every page begins with the odd-row
						// background.
						lottoEven = false;
						PageToPrint.AddHeaderLotti(doc, tableContent, headerBackground, lottiBackgroundEven,false);
						rigaContent = tableContent.RowDefinitions.Count;
					}
					// The current item goes into whichever table is open: the same one when
					// nothing overflowed, or the new page's table after a break.
					if (i < elementoDaStampare.Count)
					{
						l = elementoDaStampare[i];
						if (lottoEven)
							PageToPrint.AddLotto(doc, l, tableContent, rigaContent++, headerBackground, lottiBackgroundEven, completo);
						else
							PageToPrint.AddLotto(doc, l, tableContent, rigaContent++, headerBackground, lottiBackgroundOdd, completo);
						lottoEven = !lottoEven;
					}
				}
				// After the loop, the open table belongs to the last page. Only this page receives
				// the totals, transport and legal note, under the same conditions used when their
				// height was reserved.
				PageToPrint.AddFooterLotti(tableContent, rigaContent, headerBackground);
				page.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Star) });
				page.Children.Add(tableContent);
				Windows.UI.Xaml.Controls.Grid.SetColumn(tableContent, 0);
				Windows.UI.Xaml.Controls.Grid.SetRow(tableContent, rig++);

				page.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
				page.Children.Add(footer);
				Windows.UI.Xaml.Controls.Grid.SetColumn(footer, 0);
				Windows.UI.Xaml.Controls.Grid.SetRow(footer, rig++);
				if (!doc.IsServizio && (doc.Causale == CausaleDocumentoUscita.FatturaImmediata || doc.Causale == CausaleDocumentoUscita.BuonoConsegna))
				{
					page.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
					page.Children.Add(trasporto);
					Windows.UI.Xaml.Controls.Grid.SetColumn(trasporto, 0);
					Windows.UI.Xaml.Controls.Grid.SetRow(trasporto, rig++);
				}
				if (!doc.IsServizio && doc.Causale != CausaleDocumentoUscita.RicevutaFiscale && doc.Causale != CausaleDocumentoUscita.CorrispettivoElettronico)
				{
					page.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
					page.Children.Add(dicitura);
					Windows.UI.Xaml.Controls.Grid.SetColumn(dicitura, 0);
					Windows.UI.Xaml.Controls.Grid.SetRow(dicitura, rig++);
				}
				page.RowDefinitions.Add(new RowDefinition() { Height = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Auto) });
				// The total page count is not known while pages are built, so each number shows
				// only the page's position, with no total.
				TextBlock paginaNumero = new TextBlock() { Text = $"Pag. {_elementsstoPrint.Count + 1}", FontSize = 10, TextAlignment = Windows.UI.Xaml.TextAlignment.Right, VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Bottom };
				page.Children.Add(paginaNumero);
				Windows.UI.Xaml.Controls.Grid.SetColumn(paginaNumero, 0);
				Windows.UI.Xaml.Controls.Grid.SetRow(paginaNumero, rig);
				// Pages are stored in build order, so a page's index plus one matches its printed
				// number.
				_elementsstoPrint.Add(page);
			}
			catch (Exception e)
			{
				// The exception is published on MessagingCenter under "Error" with itself as
				// sender. Pages stored before the failure stay in _elementsstoPrint, and the
				// method still returns true.
				Xamarin.Forms.MessagingCenter.Send(e, "Error");
			}
			return true;
		}
	}
}
