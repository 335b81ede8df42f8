// Stand-in for Plugin.Messaging (no registry serves it): it hands a message to the device's own
// mail app. This machine has none, so CanSendEmail is false and nothing is sent; the message
// builder is real.
using System;
using System.Collections.Generic;

namespace Plugin.Messaging
{
    public interface IEmailMessage
    {
        List<string> Recipients { get; }
        List<string> RecipientsCc { get; }
        List<string> RecipientsBcc { get; }
        string Subject { get; }
        string Message { get; }
        List<string> Attachments { get; }
    }

    public interface IEmailTask
    {
        bool CanSendEmail { get; }
        void SendEmail(IEmailMessage email);
    }

    public interface IMessaging
    {
        IEmailTask EmailMessenger { get; }
    }

    public static class CrossMessaging
    {
        public static IMessaging Current { get; } = new NoMailApp();

        private class NoMailApp : IMessaging, IEmailTask
        {
            public IEmailTask EmailMessenger => this;
            public bool CanSendEmail => false;
            public void SendEmail(IEmailMessage email) => throw new PlatformNotSupportedException("Nessuna app di posta su questo dispositivo");
        }
    }

    public class EmailMessageBuilder
    {
        private readonly EmailMessage _message = new EmailMessage();

        public EmailMessageBuilder To(string to) { _message.Recipients.Add(to); return this; }
        public EmailMessageBuilder Subject(string subject) { _message.Subject = subject; return this; }
        public EmailMessageBuilder Body(string body) { _message.Message = body; return this; }
        /// <summary>
        /// The content type is ignored and only the path goes into Attachments, whereas the
        /// library's builder keeps each attachment's path together with its content type for the
        /// mail app.
        /// </summary>
        public EmailMessageBuilder WithAttachment(string filePath, string contentType) { _message.Attachments.Add(filePath); return this; }
        public IEmailMessage Build() => _message;

        private class EmailMessage : IEmailMessage
        {
            public List<string> Recipients { get; } = new List<string>();
            public List<string> RecipientsCc { get; } = new List<string>();
            public List<string> RecipientsBcc { get; } = new List<string>();
            public string Subject { get; set; }
            public string Message { get; set; }
            public List<string> Attachments { get; } = new List<string>();
        }
    }
}
