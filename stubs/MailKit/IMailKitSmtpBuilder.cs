// Stands in for Abp.MailKit's SMTP client builder contract (package Abp.MailKit, not served here).
using MailKit.Net.Smtp;

namespace Abp.MailKit
{
    public interface IMailKitSmtpBuilder
    {
        /// <summary>
        /// Returns a connected (and, when a user name is set, authenticated) client.
        /// </summary>
        SmtpClient Build();
    }
}
