// Stands in for Abp.MailKit's e-mail sender (package Abp.MailKit, not served here): sends Abp's
// mails as MIME messages through a MailKit SMTP client.
using System.Net.Mail;
using System.Threading.Tasks;
using Abp.Net.Mail;
using MimeKit;

namespace Abp.MailKit
{
    public class MailKitEmailSender : EmailSenderBase
    {
        private readonly IMailKitSmtpBuilder _smtpBuilder;

        public MailKitEmailSender(IEmailSenderConfiguration configuration, IMailKitSmtpBuilder smtpBuilder)
            : base(configuration)
        {
            _smtpBuilder = smtpBuilder;
        }

        protected override async Task SendEmailAsync(MailMessage mail)
        {
            using (var client = _smtpBuilder.Build())
            {
                await client.SendAsync(MimeMessage.CreateFromMailMessage(mail));
                await client.DisconnectAsync(true);
            }
        }

        protected override void SendEmail(MailMessage mail)
        {
            using (var client = _smtpBuilder.Build())
            {
                client.Send(MimeMessage.CreateFromMailMessage(mail));
                client.Disconnect(true);
            }
        }
    }
}
