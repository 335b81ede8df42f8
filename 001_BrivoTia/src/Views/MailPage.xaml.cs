/*
 * Lets the user send a PDF by email. The two-argument constructor fills recipient, subject, body
 * and the attachment's display name from the contact and path, then binds the page to itself. A
 * toolbar click either opens the device mail composer through the messaging plugin, or, for any
 * other item, sends through AppManager and shows a confirmation alert.
 */
using Newtonsoft.Json;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Plugin.Messaging;
using System;
using System.Collections.Generic;
using System.Net.Mail;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrivoTia.Models;

namespace BrivoTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MailPage : ContentPage
    {
        public string Mittente { get; set; }
        public string Allegato { get; set; }
        public string Destinatari { get; set; }
        public string Oggetto { get; set; }
        public string Messaggio { get; set; }
        public string CCN { get; set; }
        private string _allegato;
        private Contatto _fornitore;

        public MailPage()
        {
            InitializeComponent();
        }


        public MailPage(string filepdf, Contatto contatto)
        {
            InitializeComponent();
            _allegato = filepdf;
            _fornitore = contatto;
            // A contact's Email is preferred and Pec is used only when Email is empty; with
            // neither, Destinatari stays unset.
            if (contatto != null)
            {
                if (!string.IsNullOrEmpty(contatto.Email))
                    this.Destinatari = contatto.Email;
                else if (!string.IsNullOrEmpty(contatto.Pec))
                    this.Destinatari = contatto.Pec;
            }
            this.Oggetto = "Invio Documenti";
            this.Messaggio = "In allegato documenti.";
            if (!string.IsNullOrEmpty(_allegato))
            {
                // Keeps the text after the last backslash, e.g. "C:\docs\a.pdf" gives "a.pdf"; a
                // path with no backslash is kept whole.
                string[] filename = _allegato.Split('\\');
                Allegato = filename[filename.Length - 1];
            }
            // Set after the properties are filled, since they raise no change notifications and
            // the bindings read them when the context is assigned.
            this.BindingContext = this;
        }


        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            if (sender == this.email)
            {
                var messenger = CrossMessaging.Current.EmailMessenger;
                if (messenger.CanSendEmail)
                {
                    var dest = (Destinatari ?? "").Split(',');
                    var email = new EmailMessageBuilder()
                        .To(dest[0].Trim())
                        .Subject(Oggetto)
                        .Body(Messaggio)
                        .WithAttachment(_allegato, "application/pdf")
                        .Build();
                    for (int i = 1; i < dest.Length; i++)
                        email.RecipientsCc.Add(dest[i].Trim());
                    if (!string.IsNullOrEmpty(CCN))
                        email.RecipientsBcc.AddRange(CCN.Split(','));
                    // Send the email.
                    messenger.SendEmail(email);
                }
            }
            else
            {
                // The alert appears only after this call completes without throwing.
                await AppManager.SendMailWithAttach(_allegato, Destinatari, Messaggio, Oggetto, CCN);
                await DisplayAlert("Invio posta elettronica", "Il messaggio di posta è stato inviato al server!", "OK");
            }
        }
    }
}
