/*
 * Shows and edits the app's settings on a Xamarin.Forms page that binds to itself. Each time the
 * page appears, it reads each value from AppManager.Impostazioni by key, plus the sliding-menu
 * flag from AppManager, into public properties. It then raises change notifications so the XAML
 * bindings refresh. The Salva toolbar item writes the values back under the same keys, and the
 * page width picks the orientation of the oriente stack.
 */
using BrivoTia.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivoTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImpostazioniPage : ContentPage
    {
        /// <summary>
        /// These are plain auto-properties with no change notification, so values set in code reach
        /// the view only through the explicit OnPropertyChanged calls in OnAppearing.
        /// </summary>
        public Fornitore Item { get; set; }
        public bool RuotaEtichette { get; set; }
        public double ScalaEtichette { get; set; }
        public bool SLIDING { get; set; }
        public bool Forfettario { get; set; }
        public String SMTP { get; set; }
        public String PWD { get; set; }
        public String EMAIL { get; set; }
        public int SMTP_PORT { get; set; }
        public bool USA_SSL { get; set; }
        public String FIRMA { get; set; }
        public string PRINTER_IP { get; set; }
        public int PRINTER_LEN { get; set; }
        public ImpostazioniPage()
        {
            InitializeComponent();
            // The page is its own binding source, so XAML bindings resolve against the properties
            // above.
            BindingContext = this;
            // Non-administrative stations lose the toolbar item at index 1, so this depends on the
            // toolbar order declared in the XAML.
            if (AppManager.Postazione != TipoPostazione.Amministrativa)
                ToolbarItems.RemoveAt(1);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Fornitore f = AppManager.Impostazioni.GetImpostazione<Fornitore>("AZIENDA");
            Item = f;
            // The string passed to OnPropertyChanged must match the property name exactly, or the
            // binding keeps showing its old value.
            OnPropertyChanged("Item");

            Forfettario = AppManager.Impostazioni.GetImpostazione<Boolean>("Forfettario");
            OnPropertyChanged("Forfettario");
            
            ScalaEtichette  = AppManager.Impostazioni.GetImpostazione<Double>("SCALA_ETICHETTA");
            OnPropertyChanged("ScalaEtichette");

            RuotaEtichette = AppManager.Impostazioni.GetImpostazione<bool>("LANDSCAPE_ETICHETTA");
            OnPropertyChanged("RuotaEtichette");


            // The sliding-menu flag comes from AppManager rather than the settings store, and
            // Save_Clicked writes it back the same way.
            SLIDING = AppManager.IsSlidingMenu;
            OnPropertyChanged("SLIDING");

            SMTP = AppManager.Impostazioni.GetImpostazione<String>("SMTP");
            OnPropertyChanged("SMTP");
            EMAIL = AppManager.Impostazioni.GetImpostazione<String>("EMAIL");
            OnPropertyChanged("EMAIL");
            // The password is stored under the key MAILPWD although the property is PWD, so load
            // and save must keep using the same key.
            PWD = AppManager.Impostazioni.GetImpostazione<String>("MAILPWD");
            OnPropertyChanged("PWD");
            FIRMA = AppManager.Impostazioni.GetImpostazione<String>("FIRMA");
            OnPropertyChanged("FIRMA");
            USA_SSL= AppManager.Impostazioni.GetImpostazione<bool>("USA_SSL");
            OnPropertyChanged("USA_SSL");
            SMTP_PORT = AppManager.Impostazioni.GetImpostazione<int>("SMTP_PORT");
            OnPropertyChanged("SMTP_PORT");

            PRINTER_IP = AppManager.Impostazioni.GetImpostazione<string>("PRINTER_IP");
            OnPropertyChanged("PRINTER_IP");
            PRINTER_LEN = AppManager.Impostazioni.GetImpostazione<int>("PRINTER_LEN");
            OnPropertyChanged("PRINTER_LEN");
        }
        async void Save_Clicked(object sender, EventArgs e)
        {
            var tb = sender as ToolbarItem;
            // The sender is expected to be a ToolbarItem, and the code branches on its Text, so
            // renaming a button in XAML changes which branch runs.
            if (tb.Text == "Salva")
            {
                AppManager.Impostazioni.SalvaImpostazione<Fornitore>("AZIENDA", this.Item);
                AppManager.Impostazioni.SalvaImpostazione<double>("SCALA_ETICHETTA", this.ScalaEtichette);
                AppManager.Impostazioni.SalvaImpostazione<bool>("LANDSCAPE_ETICHETTA", this.RuotaEtichette);
                AppManager.Impostazioni.SalvaImpostazione<bool>("Forfettario", this.Forfettario);
                AppManager.Impostazioni.SalvaImpostazione<string>("SMTP", this.SMTP);
                AppManager.Impostazioni.SalvaImpostazione<string>("EMAIL", this.EMAIL);
                AppManager.Impostazioni.SalvaImpostazione<string>("MAILPWD", this.PWD);
                AppManager.Impostazioni.SalvaImpostazione<int>("SMTP_PORT", this.SMTP_PORT);
                AppManager.Impostazioni.SalvaImpostazione<bool>("USA_SSL", this.USA_SSL);
                AppManager.Impostazioni.SalvaImpostazione<string>("FIRMA", this.FIRMA);
                AppManager.Impostazioni.SalvaImpostazione<string>("PRINTER_IP", this.PRINTER_IP);
                AppManager.Impostazioni.SalvaImpostazione<int>("PRINTER_LEN", this.PRINTER_LEN);
                AppManager.IsSlidingMenu = this.SLIDING;
            }
            else if (tb.Text == "Server")
            {
            }
        }
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Below 800 units the stack is vertical, so a width of 600 gives Vertical while 800 or
            // more gives Horizontal. This runs on every size change, so a rotation lays it out
            // again.
            if (width < 800)
                oriente.Orientation = StackOrientation.Vertical;
            else
                oriente.Orientation = StackOrientation.Horizontal;
        }
    }
}
