/*
 * Shows a scrollable preview of a list of XAML page elements on a Xamarin.Forms page and sends the
 * same elements to the Windows print system. The constructor builds the toolbar and the logo
 * switch, resets the static page list and the orientation, and wires a PrintDocument and the
 * view's PrintManager. The public Stampa, StampaLista, StampaSilente and Invia methods open an
 * item's layout, print it through the Print141 methods, and then offer a mail or close dialog. On
 * its first appearance the page stacks the stored pages in a bordered column and may start a
 * one-second timer that prints automatically. The paginate, preview and add-pages callbacks all
 * read the same static list, so it must be filled before the print UI asks for pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

using BrivoTia.Models;
using BrivoTia.Services;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;
using static BrivoTia.AppManager;
using Windows.Graphics.Printing;
using Windows.UI.Xaml.Printing;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using PrintPreview.UWP;
using Windows.UI.Xaml.Media;

using Grid = Windows.UI.Xaml.Controls.Grid;
using Image = Windows.UI.Xaml.Controls.Image;
using Brush = Windows.UI.Xaml.Media.Brush;
using SolidColorBrush = Windows.UI.Xaml.Media.SolidColorBrush;

namespace BrivoTia.UWP
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrintPage : ContentPage, IStampa
    {
        private static Contatto _destinatario;
        /// <summary>
        /// Base name of the PDF file that the silent paths copy the stamped document to, as
        /// "{_nomedoc}.pdf".
        /// </summary>
        private static string _nomedoc;
        /// <summary>
        /// Selects the flow: above zero, the toolbar opens a Stampa/Documento/Chiudi dialog and the
        /// first appearance starts the auto-print timer; below zero, StampaSilente stamps a PDF
        /// instead of calling Print141.
        /// </summary>
        private static int docnum;
        /// <summary>
        /// Guard so that OnAppearing builds the preview and timer only once per page instance.
        /// </summary>
        private bool primavolta;
        private static bool secondpage;
        private ToolbarItem print;
        private Switch logo;
        private ContentView anteprima;
        /// <summary>
        /// One-shot timer created in OnAppearing; Timer_Tick stops it before printing, so it fires
        /// a single time.
        /// </summary>
        private DispatcherTimer timer = null;
        /// <summary>
        /// Preview column holding the page grids with gray spacers between them; wrapped as a
        /// native view in the anteprima container.
        /// </summary>
        private StackPanel pagine = null;

        public PrintPage()
        {
            AppManager.Logger.Log(LogLevel.Info, "StampaPage", "Enter print");
            InitializeComponent();
            this.AddCommonToolbar();
            // Static state outlives earlier instances, so the orientation and page list are reset
            // here before printing is registered.
            landscape = false;
            _elementsstoPrint = new List<UIElement>();
            RegisterForPrinting();
        }

        private void InitializeComponent()
        {
            print = new ToolbarItem { Text = "Stampa", IconImageSource = "print.png" };
            print.Clicked += ToolbarItem_Clicked;
            ToolbarItems.Add(print);

            logo = new Switch();
            logo.Toggled += logo_Toggled;

            var intestazione = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Xamarin.Forms.Thickness(15),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White
            };
            intestazione.Children.Add(new Label { Text = "Logo", FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) });
            intestazione.Children.Add(logo);

            anteprima = new ContentView { Content = new Label { Text = "Stampa" } };

            var contenuto = new StackLayout { BackgroundColor = Color.LightGray };
            contenuto.Children.Add(intestazione);
            contenuto.Children.Add(new ScrollView { Content = anteprima });
            Content = contenuto;
        }

        /// <summary>
        /// Shows or hides the logo on every page: for each page grid, the first child must itself
        /// be a Grid whose first child is an Image. Pages whose first child is not a Grid are
        /// skipped, and an Image that is not first is left untouched.
        /// </summary>
        private void logo_Toggled(object sender, ToggledEventArgs e)
        {
            foreach (UIElement elemento in _elementsstoPrint)
            {
                Grid pagina = elemento as Grid;
                Grid g = pagina.Children[0] as Grid;
                if (g == null) continue;
                Image i = g.Children[0] as Image;
                if (i != null)
                {
                    if (logo.IsToggled) i.Visibility = Windows.UI.Xaml.Visibility.Visible;
                    else i.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This setup runs only the first time this page appears.
            if (primavolta) return;
            primavolta = true;
            // Setting the switch here also fires logo_Toggled, which collapses any logo image in
            // the pages before they are shown.
            logo.IsToggled = false;
            timer = new DispatcherTimer();
            timer.Tick += Timer_Tick;
            timer.Interval = new TimeSpan(0, 0, 1);
            // The timer prints one second after appearing when the item is a numbered document
            // (docnum > 0) or when a docstring is set; otherwise printing waits for the toolbar.
            if (docnum > 0)
                timer.Start();
            else
                if (docstring != null)
                timer.Start();
            AppManager.Logger.Log(LogLevel.Info, "StampaPage", "Appearing");
            // Width and height used both for the preview panel width and as each page's minimum
            // size; etichetta takes precedence over landscape, and landscape swaps the two
            // portrait dimensions.
            var papersize = new Windows.Foundation.Size(796.8, 1123.2);
            pagine = new StackPanel();
            var mat = new ScaleTransform();
            mat.ScaleX = mat.ScaleY = 3;
            if (etichetta)
            {
                pagine.MaxWidth = 345.6;
                pagine.MinWidth = 345.6;
                pagine.MaxHeight = 115.2;
                pagine.MinHeight = 115.2;
                papersize = new Windows.Foundation.Size(345.6, 115.2);
            }
            else if (landscape)
            {
                pagine.MaxWidth = 1123.2;
                pagine.MinWidth = 1123.2;
                papersize = new Windows.Foundation.Size(1123.2, 796.8);
            }
            else
            {
                pagine.MaxWidth = 796.8;
                pagine.MinWidth = 796.8;
            }
            pagine.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center;
            pagine.BorderThickness = new Windows.UI.Xaml.Thickness(4, 4, 4, 4);
            pagine.BorderBrush = new SolidColorBrush(Windows.UI.Colors.Gray);
            pagine.Background = new SolidColorBrush(Windows.UI.Colors.White);
            var brushbordo = new SolidColorBrush(Windows.UI.Colors.LightGray);
            // Each page gets a white background and the paper size as minimum size; an 8-unit gray
            // Border is inserted only between pages, so three pages yield five children.
            for (int i = 0; i < _elementsstoPrint.Count; i++)
            {
                var copia = _elementsstoPrint[i] as Grid;
                copia.Background = pagine.Background;
                copia.MinHeight = papersize.Height;
                copia.MinWidth = papersize.Width;
                pagine.Children.Add(_elementsstoPrint[i]);
                if (i < _elementsstoPrint.Count -1)
                {
                    pagine.Children.Add(new Border() { MinHeight = 8, Background = pagine.BorderBrush });
                }
            }
            anteprima.Content = new Xamarin.Forms.Platform.UWP.NativeViewWrapper(pagine);
        }

        /// <summary>
        /// Chooses the action from the shared state in a fixed order: docnum &gt; 0 first, then
        /// docstring, then bmap; with none of these set, a click does nothing.
        /// </summary>
        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            if (docnum > 0)
            {
                var buttons = new List<FormsButton>();
                buttons.Add(new FormsButton("Stampa", fbClick: async () => await Print141()));
                // SavePdf is called non-silent here, so it returns the temp PDF path, which is
                // then opened with the default app.
                buttons.Add(new FormsButton("Documento", fbClick: async () => { string path = await SavePdf(); if (path != null) await Launcher.LaunchFileAsync(path); }));
                buttons.Add(new FormsButton("Chiudi"));
                await DisplayDialog(buttons);
            }
            else if(docstring!=null)
            {
                await Print141Printstring();
            }
            else if(bmap!=null)
            {
                await Print141fromPng();
            }
        }

        private async void Timer_Tick(object sender, object e)
        {
            timer.Stop();
            await Print141();
        }

        /// <summary>
        /// Creates the PrintDocument and keeps its DocumentSource, which PrintTaskRequested later
        /// hands to the print task. Any failure is sent through MessagingCenter under "Error"
        /// rather than thrown.
        /// </summary>
        public virtual void RegisterForPrinting()
        {
            try
            {
                AppManager.Logger.Log(LogLevel.Info, "StampaPage", "Enter register for printing");
                printDocument = new PrintDocument();

                printSource = printDocument.DocumentSource;
                printDocument.Paginate += PrintDocument_Paginate;
                printDocument.GetPreviewPage += PrintDocument_GetPreviewPage;
                printDocument.AddPages += PrintDocument_AddPages;
                printMan = PrintManager.GetForCurrentView();
                printMan.PrintTaskRequested += PrintMan_PrintTaskRequested;
                AppManager.Logger.Log(LogLevel.Info, "StampaPage", "Exit register for printing");
            }
            catch (Exception ex)
            {
                MessagingCenter.Send(ex as Exception, "Error");
            }
        }

        private void PrintMan_PrintTaskRequested(PrintManager sender, PrintTaskRequestedEventArgs args)
        {
            // The callback runs when Windows asks for the print source; orientation is set there,
            // so a landscape flag changed before the request is honoured.
            printTask = args.Request.CreatePrintTask("NovaGest Printing Job", (sourceRequested) =>
            {
                if (landscape)
                    printTask.Options.Orientation = PrintOrientation.Landscape;
                try
                {
                    AppManager.Logger.Log(LogLevel.Info, "StampaPage", "Printing job");
                    sourceRequested.SetSource(printSource);
                }
                catch (Exception ex)
                {
                    MessagingCenter.Send(ex as Exception, "Error");
                }
            });
            // Copies are applied when the preview starts, since the options belong to the task
            // created above.
            printTask.Previewing += PrintTask_Previewing;
        }

        private void PrintTask_Previewing(PrintTask sender, object args)
        {
            // The default of 1 leaves the print dialog's own copy count alone; errors while
            // setting the option are ignored so the preview still opens.
            if (_numcopie > 1)
            {
                try
                {
                    printTask.Options.NumberOfCopies = _numcopie;
                }
                catch (Exception)
                { }
            }
        }

        private void PrintDocument_AddPages(object sender, AddPagesEventArgs e)
        {
            // Every stored element becomes one printed page in list order, and AddPagesComplete
            // must follow the last AddPage.
            for (int i = 0; i < _elementsstoPrint.Count; i++)
                printDocument.AddPage(_elementsstoPrint[i]);

            printDocument.AddPagesComplete();
        }

        private void PrintDocument_GetPreviewPage(object sender, GetPreviewPageEventArgs e)
        {
            try
            {
                AppManager.Logger.Log(LogLevel.Info, "StampaPage", $"GetPreview: page {e.PageNumber}");
                
                // Preview page numbers start at 1, so page 1 maps to index 0; an out-of-range
                // number throws and is reported through MessagingCenter.
                UIElement page = _elementsstoPrint[e.PageNumber - 1] as UIElement;

                printDocument.SetPreviewPage(e.PageNumber, page);
            }
            catch (Exception ex)
            {
                MessagingCenter.Send(ex as Exception, "Error");
            }
        }

        private void PrintDocument_Paginate(object sender, PaginateEventArgs e)
        {
            try
            {
                AppManager.Logger.Log(LogLevel.Info, "StampaPage", $"Paginate");

                // The page count is declared final, equal to the number of stored elements, so the
                // print dialog does not wait for more pages.
                printDocument.SetPreviewPageCount(_elementsstoPrint.Count, PreviewPageCountType.Final);
            }
            catch (Exception ex)
            {
                MessagingCenter.Send(ex as Exception, "Error");
            }
        }

        private static PrintManager printMan = null;
        private static PrintDocument printDocument = null;
        private static IPrintDocumentSource printSource = null;
        private static PrintTask printTask = null;
        /// <summary>
        /// Pages shared by the preview, logo toggle and print callbacks; each entry is used as a
        /// Grid where it is laid out or toggled.
        /// </summary>
        private static List<UIElement> _elementsstoPrint = null;
        private static bool landscape = false;
        /// <summary>
        /// When set, the preview and page minimum size use the label dimensions instead of the
        /// portrait or landscape ones.
        /// </summary>
        private static bool etichetta = false;
        /// <summary>
        /// Copy count applied in PrintTask_Previewing only when it is above 1.
        /// </summary>
        private static uint _numcopie = 1;
        private static string docstring = null;

        /// <summary>
        /// Returns false if the layout cannot be opened or Print141 fails; otherwise shows a dialog
        /// whose mail button starts the Invia overload without awaiting it, choosing the landscape
        /// or portrait mail choice from the current flag, and returns true.
        /// </summary>
        public async Task<bool> Invia(Item item, Contatto destinatario, Xamarin.Forms.Page parent)
        {
            if (!await item.OpenLayout()) return false;

            bool ok = await Print141();
            if (!ok) return ok ;

            this.parent = parent;
            var buttons = new List<FormsButton>();
            buttons.Add(new FormsButton("Invia via mail", fbClick: () => _=Invia(item.layout,(landscape == true) ? MailPage.CHOICE.STAMPA_LANDSCAPE : MailPage.CHOICE.STAMPA_PORTRAIT, destinatario, parent)));
            buttons.Add(new FormsButton("Chiudi"));
            await DisplayDialog(buttons);
            return true;
        }
        /// <summary>
        /// Stamps the page content into a temp PDF. Non-silent, it returns that temp path. Silent,
        /// it copies the PDF to "{_nomedoc}.pdf" and returns "ok".
        /// </summary>
        private async Task<string> SavePdf(bool silent = false)
        {
            string path = IOManager.GetTempFile("documento", ".pdf");

            var stamper = new PdfStamper(path, this.Content, Exchange.Rotation.Rotate00);
            await stamper.StampDocument(silent);
            await stamper.ClosePdf();

            if(silent)
            {
                var destination = await IOManager.CreateFileAsync($"{_nomedoc}.pdf", false);

                var props = await destination.GetBasicPropertiesAsync();
                // A DateCreated within the last 200 ms is taken as a newly created file: created
                // 50 ms ago gives true, so the temp file is deleted and the result shown; an older
                // file gives false, and the copy happens without deleting or showing.
                bool creato = props.DateCreated > DateTime.Now.AddMilliseconds(-200);

                await IOManager.CopyFileAsync(path, destination);
                if (creato)
                {
                    await IOManager.DeleteTempFile(path);
                    IOManager.ShowFile(destination);
                }
                AppManager.Logger.Log(LogLevel.Debug, "allegato", "Allegato silente");
                return "ok";
            }
            else
                return path;
        }


        /// <summary>
        /// Only the first item whose layout opens is printed. If that print succeeds, a load-action
        /// item is also handed to TransporterRules.VoceMCTS, the mail dialog is shown and true is
        /// returned. If it fails, later items are only opened, not printed, and the method returns
        /// false; with items [a, b] and a failing print, b is opened and the result is false.
        /// </summary>
        public async Task<bool> StampaLista(Item[] items, Contatto destinatario, Xamarin.Forms.Page parent)
        {
            bool first = true;
            foreach (Item item in items)
            {
                if (!await item.OpenLayout()) continue;
                if (first)
                {
                    bool ok = await Print141();
                    if (ok)
                    {
                        if (item.id3 == NovaEsportaLib.Entities.Entity.IDAzioni.LLIG_CARICO)
                            TransporterRules.VoceMCTS(item as Lotto);
                        this.parent = parent;
                        var buttons = new List<FormsButton>();
                        buttons.Add(new FormsButton("Invia via mail", fbClick: () => _ = Invia(item.layout, MailPage.CHOICE.MULTISTAMPA, destinatario, parent)));
                        buttons.Add(new FormsButton("Chiudi"));
                        await DisplayDialog(buttons);
                        return true;
                    }
                    first = false;
                }
            }
            return false;
        }

        public async Task<bool> StampaSilente(Item item)
        {
            if (!await item.OpenLayout()) return false;
            // docnum equal to zero takes the Print141 branch, as does any positive value.
            if(docnum < 0) //non è un documento nella tabella documenti
            {
                string path = IOManager.GetTempFile("documento", ".pdf");

                var stamper = new PdfStamper(path, this.Content, Exchange.Rotation.Rotate00);
                await stamper.StampDocument(false);
                await stamper.ClosePdf();
                var destination = await IOManager.CreateFileAsync($"{_nomedoc}.pdf", false);

                var props = await destination.GetBasicPropertiesAsync();
                // Same 200 ms creation test as in SavePdf decides whether the temp file is removed
                // and the result shown.
                bool creato = props.DateCreated > DateTime.Now.AddMilliseconds(-200);

                await IOManager.CopyFileAsync(path, destination);
                if (creato)
                {
                    await IOManager.DeleteTempFile(path);
                    IOManager.ShowFile(destination);
                }
            }
            else
                return await Print141();
            return true;
        }

        public async Task<bool> Stampa(Item item, Contatto destinatario, Xamarin.Forms.Page parent)
        {
            if (!await item.OpenLayout()) return false;
            bool ok = await Print141();
            if (ok)
            {
                this.parent = parent;
                var buttons = new List<FormsButton>();
                buttons.Add(new FormsButton("Invia via mail", fbClick: () => _ = Invia(item.layout, (landscape==true)? MailPage.CHOICE.STAMPA_LANDSCAPE : MailPage.CHOICE.STAMPA_PORTRAIT, destinatario, parent)));
                buttons.Add(new FormsButton("Chiudi") );
                await DisplayDialog(buttons);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reopens the lot in label layout once per copy; the first failed open or print returns
        /// false at once with no dialog. With numcopies of 0 nothing prints, yet the close dialog
        /// still shows and true is returned.
        /// </summary>
        public async Task<bool> Stampa(Models.Lotto lotto, Xamarin.Forms.Page parent, int numcopies)
        {
            for (uint i = 0; i < numcopies; i++)
            {
                lotto.Azione = "layouteticheta";
                if (!await lotto._OpenLotto())
                    return false;
                // Each copy is printed before the next open.
                if (!await Print141())
                    return false;
            }
            await DisplayDialog(new List<FormsButton>() { new FormsButton("Chiudi") });
            return true;
        }
        public async Task<bool> Stampa(List<Item> list, string titolo, string sottotitolo, Contatto destinatario, Xamarin.Forms.Page parent)
        {
            // Open results are ignored here, so items whose layout fails to open are still passed
            // to the list builder.
            foreach(var item in list)
                await item.OpenLayout();

            ListxPrinting lxp = new ListxPrinting();
            Grid g = lxp.OrdersListToPrint(list, titolo, sottotitolo);
            bool ok = await Print141fromList(g);
            if (ok)
            {
                this.parent = parent;
                var buttons = new List<FormsButton>();
                // The mail action sends the built list grid, not an item layout, with the
                // orientation choice taken from the current landscape flag.
                buttons.Add(new FormsButton("Invia via mail", fbClick: () => _ = Invia(g, (landscape == true) ? MailPage.CHOICE.STAMPA_LANDSCAPE : MailPage.CHOICE.STAMPA_PORTRAIT, destinatario, parent)));
                buttons.Add(new FormsButton("Chiudi"));
                await DisplayDialog(buttons);
                return true;
            }
            return false;
        }
    }
}
