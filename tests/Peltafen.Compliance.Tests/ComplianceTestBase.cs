/*
 * Gives the compliance integration tests a common base on the test module. Its helper writes
 * application-level SMTP settings (host, port, SSL off, sender address) in a host unit of work, so
 * the app sends mail to the given receiver.
 */
using System.Threading.Tasks;
using Abp.Configuration;
using Abp.TestBase;
using Peltafen.Compliance.Stubs.Smtp;

namespace Peltafen.Compliance.Tests
{
    public abstract class ComplianceTestBase : AbpIntegratedTestBase<ComplianceTestModule>
    {
        /// <summary>Points the application's SMTP settings at the given receiver.</summary>
        protected Task UseSmtpAsync(SmtpReceiver smtp, string fromAddress) => WithUnitOfWorkAsync(null, async () =>
        {
            var settings = Resolve<ISettingManager>();
            await settings.ChangeSettingForApplicationAsync(Abp.Net.Mail.EmailSettingNames.Smtp.Host, smtp.Host);
            await settings.ChangeSettingForApplicationAsync(Abp.Net.Mail.EmailSettingNames.Smtp.Port, smtp.Port.ToString());
            await settings.ChangeSettingForApplicationAsync(Abp.Net.Mail.EmailSettingNames.Smtp.EnableSsl, "false");
            await settings.ChangeSettingForApplicationAsync(Abp.Net.Mail.EmailSettingNames.DefaultFromAddress, fromAddress);
        });
    }
}
