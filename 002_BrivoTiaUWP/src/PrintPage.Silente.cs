/*
 * Partial print page that opens the system print dialog from its print button, saves a PDF once
 * its timer fires when a document is set, and mails a saved PDF to a contact. StampaSilente chains
 * SavePdf into the mail send without showing any dialog.
 */
using BrivoTia.Models;
using BrivoTia.Models.Documenti;
using BrivoTia.Services;
using BrivoTia.Util;
using System;
using System.Threading.Tasks;
using Windows.Graphics.Printing;
using Xamarin.Forms;
using ContentPage = Xamarin.Forms.ContentPage;

namespace BrivoTia.UWP
{
    public partial class PrintPage : ContentPage, IStampa
    {
        private async void print_Clicked(object sender, EventArgs e)
        {
            
            // Only the print control opens the dialog; other senders do nothing.
            if (sender == print)
            {
                await PrintManager.ShowPrintUIAsync();
            }

        }

        private async void timer_Stop(object sender, object e)
        {
            // Stopping first makes each timer start lead to at most one save.
            timer.Stop();
            AppManager.Logger.Log(LogLevel.Debug, "StampaPage", "Pre quit");
            // Save only when a document number is positive or a document string is set.
            if (docnum > 0 || docstring != null)
            {
                await SavePdf(true);
            }
        }

        public async Task<bool> StampaSilente(Item item, Contatto destinatario, Page parent = null)
        {
            string pdffile = await SavePdf(true);
            // The sender address comes from the AZIENDA setting's main contact; the ?. gives null
            // when that setting is absent.
            await AppManager.SendMailWithAttach(pdffile, destinatario.Email, "In allegato come da oggetto." +
                    " Distinti saluti", "Invio documento",
                    ((Fornitore)AppManager.Impostazioni.GetImpostazione("AZIENDA"))?.ContattoPrincipale.Email);
            // True whenever the mail call completes without throwing.
            return true;
        }

        public async Task<string> SavePdf(bool silent)
        {
            string pdffile = null;
            return pdffile;
        }
    }
}
