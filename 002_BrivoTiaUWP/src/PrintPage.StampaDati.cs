using BrivoTia.ModelView.NVR;
using BrivoTia.Models;
using BrivoTia.Models.Annotation;
using BrivoTia.Models.Documenti;
using BrivoTia.Services;
using System;
using System.Threading.Tasks;
using Windows.Graphics.Printing;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Popups;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Printing;

[assembly: Xamarin.Forms.Dependency(typeof(BrivoTia.UWP.PrintPage))]
namespace BrivoTia.UWP
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class PrintPage : Xamarin.Forms.ContentPage, IStampa
    {
        /// <summary>
        /// Shows the closable message, builds the table grid, then registers the print handlers.
        /// Returns false when the handlers cannot be registered.
        /// </summary>
        public async Task<bool> StampaDati(Item item, Contatto destinatario, Xamarin.Forms.Page parent)
        {
            if (UnoToNova.Annotations.DisplayClosableMessage("Printing...", "Windows Universal Driver (V4) with Azure AD - CustomContent"))
            {
                SolidColorBrush blackBrush = new SolidColorBrush(Colors.Black);
                SolidColorBrush lightGray = new SolidColorBrush(Colors.LightGray);
                SolidColorBrush whiteBrush = new SolidColorBrush(Colors.White);

                var docUscita = item as DocumentoUscita;
                
                DocumentoUscita.ReportTipo? reportTipo = DocumentoUscita.ReportTipo.Simple;
                // With no DocumentoUscita or no product list, the count falls back to 41, or to 15
                // for the NVR detail page.
                var line = docUscita?.ListaProdotti?.Count ?? 41;

                // Only a parent of type DettaglioNVRPage switches the report to StampaNVR.
                if (parent is DettaglioNVRPage) {
                    reportTipo = DocumentoUscita.ReportTipo.StampaNVR;
                    line = docUscita?.ListaProdotti?.Count ?? 15;
                }

                Grid printableArea = (Grid)GeneraDocumento(docUscita, destinatario, reportTipo);
                int page = 0;
                // Load the size of the first page 
                Windows.Foundation.Size pageSize = new Windows.Foundation.Size(793, 1122);
                double marginWidthAsPct = 0;

                CreateNVR("Non Specificato");
                return PrintTaskRequestedHandler();
            }
            
            return true;
        }

        // The print-task handler in use, removed before a later call adds it again.
        Windows.Foundation.TypedEventHandler<PrintManager, PrintTaskRequestedEventArgs> printTaskRequested;

        bool PrintTaskRequestedHandler() {
            try {
                // Removed first, so a later print does not add the handlers twice.
                printDocument.Paginate -= Document_Paginate;
                printDocument.GetPreviewPage -= Document_GetPreviewPage;
                printDocument.AddPages -= Document_AddPages;
                printDocument.Paginate += Document_Paginate;
                printDocument.GetPreviewPage += Document_GetPreviewPage;
                printDocument.AddPages += Document_AddPages;
                // Connect the source of the pages for the document. 
                PrintManager printMan = PrintManager.GetForCurrentView();
                printMan.PrintTaskRequested -= printTaskRequested;
                printTaskRequested = (s, printTaskRequestedEvent) => {
                    if (printDocument != null)
                    {
                        // The deferral keeps the print dialog waiting until the task and its
                        // source are set. It is completed even if CreatePrintTask throws, because
                        // that exception is caught and reported below.
                        PrintTaskRequestedDeferral def = printTaskRequestedEvent.Request.GetDeferral();
                        try
                        {
                            // Set the document source. 
                            PrintTask printTask = printTaskRequestedEvent.Request.CreatePrintTask(
                                "Print", (ptEvent) => {
                                    ptEvent.SetSource(printDocumentSource);
                                });
                            // Only a Failed completion tells the user; other outcomes end
                            // silently.
                            printTask.Completed += async (task, args) => {
                                // Notify the user when the print operation fails. 
                                if (args.Completion == PrintTaskCompletion.Failed)
                                {
                                    // Completed can be raised off the UI thread, so the dialog is
                                    // shown from the UI thread's dispatcher.
                                    await Windows.ApplicationModel.Core.CoreApplication.MainView.CoreWindow.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, async () =>
                                    {
                                        MessageDialog dialog = new MessageDialog("Failed to print.");
                                        await dialog.ShowAsync();
                                    });
                                }
                            };
                        }
                        catch (Exception ex)
                        {
                            Xamarin.Forms.MessagingCenter.Send(ex, "Error");
                        }
                        if (null != def)
                        {
                            def.Complete();
                        }
                    }
                };
                printMan.PrintTaskRequested += printTaskRequested;
                return true;
            } catch (Exception ex) {
                Xamarin.Forms.MessagingCenter.Send(ex, "Error");
                return false;
            }
        }

        void Document_Paginate(object sender, PaginateEventArgs e) {
            int pageCount = 1;
            // The preview count is fixed at one page and marked Final, whatever the content.
            this.printDocument.SetPreviewPageCount(pageCount, PreviewPageCountType.Final);
        }

        void Document_GetPreviewPage(object sender, GetPreviewPageEventArgs e) {
        }



        void Document_AddPages(object sender, AddPagesEventArgs e)
        {
            // Create a UIElement to print
            var pagi = stampa;
            // With no element in stampa no page is added, but AddPagesComplete is still signalled.
            if (null != pagi) {
                // Add the UIElement to the page for printing.
                this.printDocument.AddPage(pagi);
            }

            // Indicate that all of the print pages have been provided.
            this.printDocument.AddPagesComplete();
        }

        public async Task<bool> ShowPrintUI()
        {
            // Opening the dialog raises PrintTaskRequested, so the handler must be registered
            // first.
            return await PrintManager.ShowPrintUIAsync();
        }




        private UIElement GeneraDocumento(DocumentoUscita riferimento, Contatto destinatario, DocumentoUscita.ReportTipo? reportTipo)
        {
            Grid table = new Grid();

            var column0 = new ColumnDefinition();
            // Star sizing gives the first column 2 of 5 shares (40%) and each other column 20%.
            column0.Width = new GridLength(2, GridUnitType.Star);
            var column1 = new ColumnDefinition();
            var column2 = new ColumnDefinition();
            var column3 = new ColumnDefinition();

            table.ColumnDefinitions.Add(column0);
            table.ColumnDefinitions.Add(column1);
            table.ColumnDefinitions.Add(column2);
            table.ColumnDefinitions.Add(column3);

            // 52 fixed rows of 22 pixels make the table 1144 pixels tall.
            for (int i = 0; i < 52; i++)
            {
                table.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(22, GridUnitType.Pixel) });
            }
            
            return table;
        }
    }

}
