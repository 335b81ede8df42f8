/*
 * Builds a printable label for one lot and then opens this print page. StampaLotto sets the shared
 * flags etichetta and primavolta, resets docnum and the copy count, and clears the shared
 * _elementsstoPrint list. It then fills that list with one grid: the article description, the
 * variety in red if there is one, a Code 128 barcode image, and the barcode text. Last, it pushes
 * this page onto the parent's navigation stack. Exceptions are sent through MessagingCenter under
 * "Error" rather than thrown, and the method returns true on every path.
 */
using BrivoTia.Models;
using BrivoTia.Services;
using BrivoTia.Util;
using System;
using System.Threading.Tasks;
using BrivoTia.Models.Documenti;
using BrivoTia.Models.Fornitori;
using BrivoTia.Models.Listino;
using BrivoTia.ViewModels;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Xamarin.Forms;
using Xamarin.Forms.Platform.UWP;
using Xamarin.Forms.Xaml;
using BarcodeWriter = ZXing.BarcodeWriter;

using WindowsColor = Windows.UI.Color;
using WindowsColors = Windows.UI.Colors;
using Grid = Windows.UI.Xaml.Controls.Grid;
using Image = Windows.UI.Xaml.Controls.Image;
using SolidColorBrush = Windows.UI.Xaml.Media.SolidColorBrush;
using GridUnitType = Windows.UI.Xaml.GridUnitType;
using TextAlignment = Windows.UI.Xaml.TextAlignment;
using Page = Xamarin.Forms.Page;
using Windows.UI.Text;
using Windows.Graphics.Printing;
using Windows.Graphics.Display;
using Windows.Foundation.Metadata;
using BrivoTia.Util.ReportFisciPerStampante;

namespace BrivoTia.UWP
{
    [XamlFilePath("PrintPage.xaml")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrintPage : ContentPage, IStampa
    {
        /// <summary>
        /// Returns true whether it prints, skips or fails, so callers cannot tell these cases apart
        /// from the result.
        /// </summary>
        public async Task<bool> StampaLotto(int numcopies, Lotto lotto, Page parent)
        {
            etichetta = true;
            primavolta = false;
            try
            {
                AppManager.Logger.Log(LogLevel.Debug, "StampaPage", "Enter Stampa");
                // The list is cleared before the null check, so a null lot leaves nothing to
                // print, returns true and does not navigate.
                _elementsstoPrint.Clear();
                if (lotto == null) return true;
                docnum = 0;
                // The copy count is stored as an unsigned value in the shared _numcopie field.
                _numcopie = (uint)numcopies;

                var DarkGray = new SolidColorBrush(WindowsColors.DarkGray);
                var RowColor = new SolidColorBrush(
                    WindowsColor.FromArgb(0xFF, 0xF0, 0xF0, 0xF0));
                var WhiteColor = new SolidColorBrush(WindowsColors.White);

                var azienda = AppManager.Impostazioni!.GetImpostazione<Fornitore>("AZIENDA");
                
                // The layout has two columns and three rows. The star column takes all width left
                // after the fixed 40-pixel column, which holds the variety. The three auto-height
                // rows hold the description and variety, then the barcode image, then the barcode
                // text.
                Grid lottoTestGrid = new Grid() { Padding = new Windows.UI.Xaml.Thickness(12, 10, 10, 10), RowSpacing = 2 };
                lottoTestGrid.ColumnDefinitions.Add(new() { Width = new(1, GridUnitType.Star) });
                lottoTestGrid.ColumnDefinitions.Add(new() { Width = new(40, GridUnitType.Pixel) });
                lottoTestGrid.RowDefinitions.Add(new() { Height = new(1, GridUnitType.Auto) });
                lottoTestGrid.RowDefinitions.Add(new() { Height = new(1, GridUnitType.Auto) });
                lottoTestGrid.RowDefinitions.Add(new() { Height = new(1, GridUnitType.Auto) });
                
                TextBlock textblock = new TextBlock()
                {
                    FontSize = 10,
                    FontWeight = FontWeights.Bold,
                    Text = lotto.DescArticolo,
                    HorizontalTextAlignment = TextAlignment.Left,
                    TextWrapping = TextWrapping.Wrap
                };
                lottoTestGrid.Children.Add(textblock);
                Grid.SetColumn(textblock, 0);
                Grid.SetRow(textblock, 0);

                // With a variety, the description keeps column 0 and the variety takes column 1 of
                // row 0.
                if (!string.IsNullOrEmpty(lotto.Varieta))
                {
                    textblock = new TextBlock()
                    {
                        FontSize = 12,
                        FontWeight = FontWeights.Bold,
                        Text = lotto.Varieta,
                        HorizontalTextAlignment = TextAlignment.Right,
                        Foreground = new SolidColorBrush(WindowsColors.Red)
                    };
                    lottoTestGrid.Children.Add(textblock);
                    Grid.SetColumn(textblock, 1);
                    Grid.SetRow(textblock, 0);
                }
                else
                    Grid.SetColumnSpan(textblock, 2);


                        
                BarcodeWriter barcodeWriter = new BarcodeWriter();
                // PureBarcode makes ZXing draw only the bars, with no text under them, which is
                // why row 2 adds the code as a separate TextBlock. The image is requested at 300
                // by 46 pixels.
                barcodeWriter.Format = ZXing.BarcodeFormat.CODE_128;
                barcodeWriter.Options.Height = 46;
                barcodeWriter.Options.PureBarcode = true;
                barcodeWriter.Options.Width = 300;

                // If encoding fails, control goes to the catch below before anything is added to
                // the list.
                WriteableBitmap wrBmp = barcodeWriter.Write(lotto.BarCode);

                Image img = new Image()
                {
                    VerticalAlignment = VerticalAlignment.Top,
                    Source = wrBmp
                };
                
                lottoTestGrid.Children.Add(img);
                Grid.SetColumn(img, 0);
                Grid.SetRow(img, 1);
                // Spanning both columns lets the barcode use the full label width, including the
                // space under the variety.
                Grid.SetColumnSpan(img, 2);

                textblock = new TextBlock()
                {
                    FontSize = 12,
                    FontWeight = FontWeights.Bold,
                    Text = lotto.BarCode,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextWrapping = TextWrapping.Wrap
                };
                lottoTestGrid.Children.Add(textblock);
                Grid.SetColumn(textblock, 0);
                Grid.SetRow(textblock, 2);
                Grid.SetColumnSpan(textblock, 2);

                // The whole label is this one grid, so the list holds a single element.
                _elementsstoPrint.Add(lottoTestGrid);
                
                barcodeWriter = null;
                wrBmp = null;
                img = null;
                lottoTestGrid = null;
                textblock = null;
                azienda = null;
                DarkGray = null;
                RowColor = null;
                WhiteColor = null;
                
                AppManager.Logger.Log(LogLevel.Debug, "StampaPage", "Pre navigate");
                // Navigation is the last step, run only after _elementsstoPrint holds the finished
                // grid.
                await parent.Navigation.PushAsync(this);
                
            }
            catch (Exception e)
            {
                // The exception object is broadcast instead of rethrown, so the caller still
                // receives true.
                MessagingCenter.Send(e, "Error");
            }
            return true;
        }
    }
}
