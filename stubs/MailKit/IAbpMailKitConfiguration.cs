// Stands in for Abp.MailKit's configuration (package Abp.MailKit, not served here).
using MailKit.Security;

namespace Abp.MailKit
{
    public interface IAbpMailKitConfiguration
    {
        /// <summary>
        /// When null, the SMTP EnableSsl setting decides: SSL on connect, or STARTTLS when the
        /// server offers it.
        /// </summary>
        SecureSocketOptions? SecureSocketOption { get; set; }
    }

    public class AbpMailKitConfiguration : IAbpMailKitConfiguration
    {
        public SecureSocketOptions? SecureSocketOption { get; set; }
    }
}
