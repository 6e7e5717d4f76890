// Stand-in for the Windows Runtime e-mail composer (Windows.ApplicationModel.Email) on Linux: the
// message that would open in the mail app is written to <data folder>/Outbox/<time>.eml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.ApplicationModel.Email
{
    public class EmailRecipient
    {
        public EmailRecipient(string address)
        {
            Address = address;
        }

        public string Address { get; set; }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public IList<EmailRecipient> To { get; } = new List<EmailRecipient>();
        public IList<EmailRecipient> CC { get; } = new List<EmailRecipient>();
        public IList<EmailRecipient> Bcc { get; } = new List<EmailRecipient>();
    }

    public static class EmailManager
    {
        public static Task ShowComposeNewEmailAsync(EmailMessage message)
        {
            var folder = StandInFolder.Of("Outbox");
            Directory.CreateDirectory(folder);
            var text = new StringBuilder();
            text.Append("To: ").Append(string.Join(", ", message.To.Select(r => r.Address))).Append("\r\n");
            text.Append("Cc: ").Append(string.Join(", ", message.CC.Select(r => r.Address))).Append("\r\n");
            text.Append("Bcc: ").Append(string.Join(", ", message.Bcc.Select(r => r.Address))).Append("\r\n");
            text.Append("Subject: ").Append(message.Subject).Append("\r\n");
            text.Append("Content-Type: text/html; charset=utf-8\r\n\r\n").Append(message.Body).Append("\r\n");
            var file = Path.Combine(folder, DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmssfff") + ".eml");
            File.WriteAllText(file, text.ToString());
            Console.WriteLine("composed mail: " + file);
            // The returned task is already complete because the file is written synchronously,
            // while the real ShowComposeNewEmailAsync is asynchronous and returns an IAsyncAction.
            return Task.CompletedTask;
        }
    }
}
