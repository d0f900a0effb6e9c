/*
 * Covers mail delivery and the two subscription background workers. The constructor points the
 * application's SMTP settings at a local receiver, with the password stored encrypted, so any mail
 * the code sends lands in _smtp. Workers are run once by invoking their non-public DoWork through
 * reflection, and tenants are created through TenantManager with a subscription end date chosen
 * per case, then read back in units of work of their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Abp.Configuration;
using Abp.Domain.Repositories;
using Abp.Net.Mail;
using Abp.Runtime.Security;
using Abp.Threading.BackgroundWorkers;
using Abp.Threading.Timers;
using Abp.Timing;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Editions;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.Net.Emailing;
using Peltafen.Compliance.Stubs.Smtp;
using Xunit;

namespace Peltafen.Compliance.Tests
{
    public class SubscriptionWorkerTests : ComplianceTestBase
    {
        /// <summary>
        /// Kept in plain form; the settings store its encrypted form, and the receiver must see
        /// this plain value at login.
        /// </summary>
        private const string SmtpPassword = "s3cret!pw";
        private readonly SmtpReceiver _smtp = new SmtpReceiver();

        /// <summary>
        /// Settings are written as host, with a null tenant, and the task is waited on
        /// synchronously because a constructor cannot await.
        /// </summary>
        public SubscriptionWorkerTests()
        {
            WithUnitOfWorkAsync(null, async () =>
            {
                var settings = Resolve<ISettingManager>();
                await settings.ChangeSettingForApplicationAsync(Abp.Net.Mail.EmailSettingNames.Smtp.Host, _smtp.Host);
                await settings.ChangeSettingForApplicationAsync(Abp.Net.Mail.EmailSettingNames.Smtp.Port, _smtp.Port.ToString());
                await settings.ChangeSettingForApplicationAsync(Abp.Net.Mail.EmailSettingNames.Smtp.EnableSsl, "false");
                await settings.ChangeSettingForApplicationAsync(Abp.Net.Mail.EmailSettingNames.Smtp.UseDefaultCredentials, "false");
                await settings.ChangeSettingForApplicationAsync(Abp.Net.Mail.EmailSettingNames.Smtp.UserName, "mailer");
                // Encrypted with SimpleStringCipher before storing; the mail sender has to decrypt
                // it, which the first test checks.
                await settings.ChangeSettingForApplicationAsync(Abp.Net.Mail.EmailSettingNames.Smtp.Password, SimpleStringCipher.Instance.Encrypt(SmtpPassword));
                await settings.ChangeSettingForApplicationAsync(Abp.Net.Mail.EmailSettingNames.DefaultFromAddress, "noreply@peltafen.test");
            }).GetAwaiter().GetResult();
        }

        public override void Dispose()
        {
            _smtp.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Only the tenancy name, edition and end date vary; the admin e-mail and legal name are
        /// derived from the tenancy name.
        /// </summary>
        private Task<int> CreateTenantAsync(string tenancyName, int? editionId, DateTime? endDate) =>
            Resolve<TenantManager>().CreateWithAdminUserAsync(tenancyName, tenancyName + " Inc", "Pass123!", "admin@" + tenancyName + ".test", "",
                true, editionId, false, false, endDate, false, null, razonSocial: tenancyName + " SA");

        private async Task<SubscribableEdition> CreateEditionAsync(SubscribableEdition edition)
        {
            await WithUnitOfWorkAsync(async () => await Resolve<IRepository<SubscribableEdition>>().InsertAsync(edition));
            return edition;
        }

        /// <summary>
        /// Reads in a unit of work of its own, after any worker run has finished, so the worker's
        /// saved changes are what is seen.
        /// </summary>
        private async Task<Tenant> GetTenantAsync(int id)
        {
            Tenant tenant = null;
            await WithUnitOfWorkAsync(async () => tenant = await Resolve<IRepository<Tenant>>().GetAsync(id));
            return tenant;
        }

        /// <summary>
        /// Invokes the worker's non-public DoWork once; the reflection TargetInvocationException is
        /// unwrapped so tests see the worker's own exception type and message.
        /// </summary>
        private void RunWorker<TWorker>()
        {
            try
            {
                typeof(TWorker).GetMethod("DoWork", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Resolve<TWorker>(), null);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        [Fact]
        public async Task Email_reaches_smtp_with_decrypted_password_and_default_template_is_shipped()
        {
            await Resolve<IEmailSender>().SendAsync("someone@peltafen.test", "Hello there", "<p>Body text</p>");

            var message = Assert.Single(_smtp.Messages);
            Assert.Equal("noreply@peltafen.test", message.From);
            Assert.Equal(new[] { "someone@peltafen.test" }, message.Recipients);
            Assert.Equal("Hello there", message.Subject);
            Assert.Contains("<p>Body text</p>", message.HtmlBody);
            Assert.Equal("mailer", message.UserName);
            Assert.Equal(SmtpPassword, message.Password);
            var stored = await Resolve<ISettingManager>().GetSettingValueForApplicationAsync(Abp.Net.Mail.EmailSettingNames.Smtp.Password);
            // The stored value must differ from the plain password, showing it is kept encrypted
            // while the SMTP login above used the decrypted one.
            Assert.NotEqual(SmtpPassword, stored);

            // The default template must hold the {title} and {body} placeholders that callers fill
            // in.
            var template = Resolve<IEmailTemplateProvider>().GetDefaultTemplate(null);
            Assert.Contains("{title}", template);
            Assert.Contains("{body}", template);
        }

        [Fact]
        public async Task Expiration_worker_moves_expired_tenants_and_reports_failures_after_trying_all()
        {
            var free = await CreateEditionAsync(new SubscribableEdition { DisplayName = "Free" });
            var paid = await CreateEditionAsync(new SubscribableEdition { DisplayName = "Paid", MonthlyPrice = 20, ExpiringEditionId = free.Id });
            var yesterday = Clock.Now.AddDays(-1);
            // Three cases: onfree is already on the free edition and ended yesterday, expired is
            // on paid and ended yesterday, future ends in ten days.
            var failing = await CreateTenantAsync("onfree", free.Id, yesterday);
            var expired = await CreateTenantAsync("expired", paid.Id, yesterday);
            var future = await CreateTenantAsync("future", paid.Id, Clock.Now.AddDays(10));

            // The worker must throw only after handling every tenant: the message names onfree,
            // which it could not move, and not expired, which it did move.
            var exception = Assert.ThrowsAny<Exception>(() => RunWorker<SubscriptionExpirationCheckWorker>());
            Assert.Contains("onfree", exception.Message);
            Assert.DoesNotContain("expired", exception.Message);

            // Expired moves to paid's ExpiringEditionId, free, with its end date cleared; onfree
            // keeps free and future keeps paid.
            var moved = await GetTenantAsync(expired);
            Assert.Equal(free.Id, moved.EditionId);
            Assert.Null(moved.SubscriptionEndDateUtc);
            Assert.Equal(free.Id, (await GetTenantAsync(failing)).EditionId);
            Assert.Equal(paid.Id, (await GetTenantAsync(future)).EditionId);
        }

        [Fact]
        public async Task Notifier_worker_mails_only_the_creator_of_the_tenant_ending_in_thirty_days()
        {
            var paid = await CreateEditionAsync(new SubscribableEdition { DisplayName = "Paid", MonthlyPrice = 20 });
            var in30 = Clock.Now.AddDays(30);

            // No creator: this tenant has no one to mail and must not stop the next.
            await CreateTenantAsync("orphan", paid.Id, in30);

            // A host user; while the session user id is set to hers, the tenants created next
            // record her as their creator.
            var creator = new User { UserName = "owner", Name = "Olga", Surname = "Owner", EmailAddress = "olga@host.test" };
            await WithUnitOfWorkAsync(null, async () => Assert.True((await Resolve<UserManager>().CreateAsync(creator)).Succeeded));
            AbpSession.UserId = creator.Id;
            // Of the four tenants she creates, only notified ends thirty days from now; later ends
            // in ten days, forever has no end date and gone ended yesterday, and none of these may
            // produce mail.
            var notified = await CreateTenantAsync("notified", paid.Id, in30);
            await CreateTenantAsync("later", paid.Id, Clock.Now.AddDays(10));
            await CreateTenantAsync("forever", paid.Id, null);
            await CreateTenantAsync("gone", paid.Id, Clock.Now.AddDays(-1));
            AbpSession.UserId = null;

            RunWorker<SubscriptionExpireEmailNotifierWorker>();

            var message = Assert.Single(_smtp.Messages);
            Assert.Equal(new[] { "olga@host.test" }, message.Recipients);
            // The body must carry the tenant's end date in short date form and the creator's first
            // name.
            Assert.Contains((await GetTenantAsync(notified)).SubscriptionEndDateUtc.Value.ToShortDateString(), message.HtmlBody);
            Assert.Contains("Olga", message.HtmlBody);
            // The creator's own record is left as it was.
            await WithUnitOfWorkAsync(null, async () => Assert.Equal("Owner", (await Resolve<UserManager>().GetUserByIdAsync(creator.Id)).Surname));
        }

        /// <summary>
        /// Reads the manager's workers from its non-public fields, then each worker's non-public
        /// Timer, to check both subscription workers are registered with a period of one day,
        /// 86,400,000 milliseconds.
        /// </summary>
        [Fact]
        public void Module_starts_both_workers_daily()
        {
            var manager = Resolve<IBackgroundWorkerManager>();
            // Every non-public field holding a worker collection is flattened, so the check does
            // not depend on the field's name.
            var workers = manager.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .Select(f => f.GetValue(manager)).OfType<IEnumerable<IBackgroundWorker>>().SelectMany(w => w).ToList();
            var timerField = typeof(PeriodicBackgroundWorkerBase).GetField("Timer", BindingFlags.Instance | BindingFlags.NonPublic);

            foreach (var worker in new IBackgroundWorker[] { Resolve<SubscriptionExpirationCheckWorker>(), Resolve<SubscriptionExpireEmailNotifierWorker>() })
            {
                Assert.Contains(worker, workers);
                Assert.Equal(TimeSpan.FromDays(1).TotalMilliseconds, ((AbpTimer)timerField.GetValue(worker)).Period);
            }
        }
    }
}
