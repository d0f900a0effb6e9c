// Stands in for an SMTP server's mailbox (none can be had here): one message the SMTP stand-in
// received, as sent and parsed with MimeKit.
using System.Collections.Generic;
using System.IO;
using System.Text;
using MimeKit;

namespace Peltafen.Compliance.Stubs.Smtp
{
    public class SmtpReceivedMessage
    {
        public SmtpReceivedMessage(string from, IReadOnlyList<string> recipients, byte[] rawData, string userName, string password)
        {
            From = from;
            Recipients = recipients;
            RawData = rawData;
            UserName = userName;
            Password = password;

            using (var stream = new MemoryStream(rawData))
            {
                Message = MimeMessage.Load(stream);
            }
        }

        /// <summary>
        /// The envelope sender (MAIL FROM).
        /// </summary>
        public string From { get; }

        /// <summary>
        /// The envelope recipients (RCPT TO).
        /// </summary>
        public IReadOnlyList<string> Recipients { get; }

        public byte[] RawData { get; }

        public string RawText => Encoding.UTF8.GetString(RawData);

        /// <summary>
        /// The credentials the client authenticated with, or null when it did not authenticate.
        /// </summary>
        public string UserName { get; }

        public string Password { get; }

        public MimeMessage Message { get; }

        public string Subject => Message.Subject;

        public string HtmlBody => Message.HtmlBody;

        public string TextBody => Message.TextBody;
    }
}
