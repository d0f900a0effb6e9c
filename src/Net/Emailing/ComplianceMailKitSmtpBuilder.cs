/*
 * Builds MailKit SMTP clients for the e-mail sender. Each client is adjusted first and then given
 * the base builder's configuration.
 */
using System.Net.Security;
using Abp.MailKit;
using Abp.Net.Mail.Smtp;
using MailKit.Net.Smtp;
using MailKit.Security;

namespace Peltafen.Compliance.Net.Emailing;

public class ComplianceMailKitSmtpBuilder : DefaultMailKitSmtpBuilder
{
    public ComplianceMailKitSmtpBuilder(ISmtpEmailSenderConfiguration smtpEmailSenderConfiguration, IAbpMailKitConfiguration abpMailKitConfiguration)
        : base(smtpEmailSenderConfiguration, abpMailKitConfiguration)
    {
    }

    protected override void ConfigureClient(SmtpClient client)
    {
        // A server certificate is accepted only when validation reported no policy errors. The
        // handshake is limited to TLS 1.1 or 1.2.
        client.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => errors == SslPolicyErrors.None;
        client.SslProtocols = System.Security.Authentication.SslProtocols.Tls11 | System.Security.Authentication.SslProtocols.Tls12;
        base.ConfigureClient(client);
    }
}
