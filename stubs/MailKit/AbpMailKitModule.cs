// Stands in for Abp.MailKit's module (package Abp.MailKit, not served here): it puts the MailKit
// sender behind Abp's IEmailSender.
using Abp.Configuration.Startup;
using Abp.Dependency;
using Abp.Modules;
using Abp.Net.Mail;

namespace Abp.MailKit
{
    [DependsOn(typeof(AbpKernelModule))]
    public class AbpMailKitModule : AbpModule
    {
        public override void PreInitialize()
        {
            IocManager.Register<IAbpMailKitConfiguration, AbpMailKitConfiguration>();
            Configuration.ReplaceService<IEmailSender, MailKitEmailSender>(DependencyLifeStyle.Transient);
        }

        /// <summary>
        /// A builder registered before this (for example a replacement) stays the one resolved.
        /// </summary>
        public override void Initialize()
        {
            if (!IocManager.IsRegistered<IMailKitSmtpBuilder>())
            {
                IocManager.Register<IMailKitSmtpBuilder, DefaultMailKitSmtpBuilder>(DependencyLifeStyle.Transient);
            }
        }
    }
}
