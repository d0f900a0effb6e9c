/*
 * Tests TenantManager's onboarding, rollback on failure, subscription date arithmetic, edition
 * upgrades and ends, copying of edition settings and payment gateway selection. Tenants are
 * created through CreateWithAdminUserAsync, which writes the tenant, its roles and admin user, and
 * copies host rows flagged as defaults for new tenants; assertions then read back inside the new
 * tenant's unit of work. Host rows and editions are seeded in units of work of their own before
 * the call that should use them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Abp.Authorization;
using Abp.Configuration;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Localization;
using Abp.Runtime.Security;
using Abp.Timing;
using Abp.UI;
using Peltafen.Compliance.Authorization;
using Peltafen.Compliance.Authorization.Roles;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Configuration;
using Peltafen.Compliance.Documents;
using Peltafen.Compliance.Editions;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.MultiTenancy.Payments;
using Peltafen.Compliance.OrganizationUnitEx;
using Peltafen.Compliance.Stubs.Smtp;
using Xunit;

namespace Peltafen.Compliance.Tests
{
    public class TenantManagerTests : ComplianceTestBase
    {
        /// <summary>
        /// Defaults cover the common case; tests override only the edition, trial flag, connection
        /// string or end date they exercise.
        /// </summary>
        private Task<int> CreateTenantAsync(string tenancyName, string email, int? editionId = null, bool trial = false,
            string connectionString = "", DateTime? endDate = null) =>
            Resolve<TenantManager>().CreateWithAdminUserAsync(tenancyName, tenancyName + " Inc", "Pass123!", email, connectionString,
                true, editionId, false, false, endDate, trial, null, razonSocial: tenancyName + " SA");

        private async Task<SubscribableEdition> CreateEditionAsync(SubscribableEdition edition)
        {
            await WithUnitOfWorkAsync(async () => await Resolve<IRepository<SubscribableEdition>>().InsertAsync(edition));
            return edition;
        }

        [Fact]
        public async Task Onboarding_creates_tenant_roles_granted_admin_and_host_defaults()
        {
            await WithUnitOfWorkAsync(async () =>
            {
                // Only rows flagged UseAsDefaultInNewTenants are expected in the new tenant;
                // HostOnly lacks the flag and must not be copied.
                await Resolve<IRepository<DocumentType, long>>().InsertAsync(new DocumentType { Name = "Policy", IsValidationDouble = false, UseAsDefaultInNewTenants = true });
                await Resolve<IRepository<DocumentType, long>>().InsertAsync(new DocumentType { Name = "HostOnly", IsValidationDouble = false });
                await Resolve<IRepository<Level, long>>().InsertAsync(new Level { Name = "Board", UseAsDefaultInNewTenants = true });
                await Resolve<IRepository<UserPosition, long>>().InsertAsync(new UserPosition { Name = "Officer", UseAsDefaultInNewTenants = true });
            });

            // Local time with an explicit kind, so the stored end date must equal its UTC
            // conversion.
            var endDate = new DateTime(2030, 1, 1, 12, 0, 0, DateTimeKind.Local);
            var tenantId = await CreateTenantAsync("acme", "boss@acme.test", connectionString: "Data Source=acme.db", endDate: endDate);

            await WithUnitOfWorkAsync(tenantId, async () =>
            {
                var tenant = await Resolve<TenantManager>().GetByIdAsync(tenantId);
                // The connection string is stored encrypted; decrypting must give back the value
                // passed in.
                Assert.Equal("Data Source=acme.db", SimpleStringCipher.Instance.Decrypt(tenant.ConnectionString));
                Assert.Equal(endDate.ToUniversalTime(), tenant.SubscriptionEndDateUtc);
                Assert.Equal("acme SA", tenant.RazonSocial);

                var userManager = Resolve<UserManager>();
                var admin = await userManager.FindByEmailAsync("boss@acme.test");
                Assert.Equal(tenantId, admin.TenantId);
                // The admin's user name is its e-mail address, and the address counts as confirmed
                // for this creation.
                Assert.Equal("boss@acme.test", admin.UserName);
                Assert.Equal("acme Inc", admin.Name);
                Assert.True(admin.IsEmailConfirmed);
                Assert.False(admin.IsLockoutEnabled || admin.IsTwoFactorEnabled);
                Assert.True(await userManager.CheckPasswordAsync(admin, "Pass123!"));
                Assert.True(await userManager.IsInRoleAsync(admin, StaticRoleNames.Tenants.Admin));
                // The tenant admin role must already grant compliance permissions, checked here
                // with client creation.
                Assert.True(await Resolve<IPermissionChecker>().IsGrantedAsync(admin.ToUserIdentifier(), AppPermissions.Pages_Compliance_Commons_Client_Create));

                // Read under the new tenant's filter, so only the tenant's own copies count: one
                // document type, one level and one position.
                Assert.Equal(new[] { "Policy" }, Resolve<IRepository<DocumentType, long>>().GetAll().Select(d => d.Name).ToArray());
                Assert.Equal(1, await Resolve<IRepository<Level, long>>().CountAsync());
                Assert.Equal(1, await Resolve<IRepository<UserPosition, long>>().CountAsync());
            });

            // An empty connection string is stored as null rather than encrypted.
            var blankTenantId = await CreateTenantAsync("blank", "boss@blank.test");
            await WithUnitOfWorkAsync(async () => Assert.Null((await Resolve<TenantManager>().GetByIdAsync(blankTenantId)).ConnectionString));
        }

        [Fact]
        public async Task Activation_mail_carries_the_confirmation_link_and_the_generated_password()
        {
            using var smtp = new SmtpReceiver();
            await UseSmtpAsync(smtp, "noreply@peltafen.test");

            // A password of a single space leads to a generated one, and the last argument is the
            // confirmation link base; the mail must be sent by the time the call returns.
            var tenantId = await Resolve<TenantManager>().CreateWithAdminUserAsync("mailed", "Mailed Inc", " ", "boss@mailed.test", "",
                true, null, false, true, null, false, "https://app.test/confirm");

            var mail = Assert.Single(smtp.Messages);
            Assert.Equal(new[] { "boss@mailed.test" }, mail.Recipients);
            await WithUnitOfWorkAsync(tenantId, async () =>
            {
                var userManager = Resolve<UserManager>();
                var admin = await userManager.FindByEmailAsync("boss@mailed.test");
                Assert.False(admin.IsEmailConfirmed);
                // The link joins the base with userId, tenantId and confirmationCode, HTML-encoded
                // as &amp; in the body, and the admin stays unconfirmed.
                Assert.Contains($"https://app.test/confirm?userId={admin.Id}&amp;tenantId={tenantId}&amp;confirmationCode={admin.EmailConfirmationCode}", mail.HtmlBody);
                // The generated password is the word after "password " in the body; for a body
                // containing "password Ab12cd " the match gives Ab12cd, which must log the admin
                // in.
                Assert.True(await userManager.CheckPasswordAsync(admin, Regex.Match(mail.HtmlBody, "password (\\w+) ").Groups[1].Value));
            });
        }

        [Fact]
        public async Task Unknown_edition_or_trial_without_trial_days_and_identity_errors_leave_nothing_written()
        {
            var edition = await CreateEditionAsync(new SubscribableEdition { DisplayName = "Paid", MonthlyPrice = 10 });

            // No edition with id 999 exists.
            await Assert.ThrowsAsync<UserFriendlyException>(() => CreateTenantAsync("t1", "a@t1.test", editionId: 999));
            // The paid edition has no trial days, so a trial on it is refused.
            await Assert.ThrowsAsync<UserFriendlyException>(() => CreateTenantAsync("t2", "a@t2.test", editionId: edition.Id, trial: true));
            // An admin e-mail that identity rejects must also surface as a UserFriendlyException.
            await Assert.ThrowsAsync<UserFriendlyException>(() => CreateTenantAsync("t3", "not an e-mail"));

            await WithUnitOfWorkAsync(async () =>
            {
                // None of the three failures may leave a tenant; roles and users are counted with
                // MayHaveTenant off, so rows in any tenant or the host count too.
                Assert.Equal(0, await Resolve<IRepository<Tenant>>().CountAsync());
                using (Resolve<IUnitOfWorkManager>().Current.DisableFilter(AbpDataFilters.MayHaveTenant))
                {
                    Assert.Equal(0, await Resolve<IRepository<Role>>().CountAsync());
                    Assert.Equal(0, await Resolve<IRepository<User, long>>().CountAsync());
                }
            });
        }

        [Fact]
        public void Subscription_date_follows_each_payment_type()
        {
            // Every expected date is counted from today's midnight, read from Clock.
            var today = Clock.Now.Date;
            var tenant = new Tenant("x", "x");

            tenant.UpdateSubscriptionDateForPayment(PaymentPeriodType.Monthly, EditionPaymentType.NewRegistration);
            // A new monthly registration ends 30 days from today, one millisecond before that
            // midnight.
            Assert.Equal(today.AddDays(30).AddMilliseconds(-1), tenant.SubscriptionEndDateUtc);

            tenant.UpdateSubscriptionDateForPayment(PaymentPeriodType.Weekly, EditionPaymentType.Extend);
            // Extending by a week adds seven days to the current end: 30 + 7 = 37, and the
            // remaining count is expected as 36 * 24 = 864 hours.
            Assert.Equal(today.AddDays(37).AddMilliseconds(-1), tenant.SubscriptionEndDateUtc);
            Assert.Equal(36 * 24, tenant.CalculateRemainingHoursCount());

            tenant.SubscriptionEndDateUtc = today.AddDays(10);
            tenant.UpdateSubscriptionDateForPayment(PaymentPeriodType.Monthly, EditionPaymentType.Upgrade);
            // From an end of today + 10, a monthly upgrade is expected to end on the date today +
            // 20.
            Assert.Equal(today.AddDays(20), tenant.SubscriptionEndDateUtc.Value.Date);

            tenant.UpdateSubscriptionDateForPayment(PaymentPeriodType.Annual, EditionPaymentType.BuyNow);
            // BuyNow leaves the end where it was, still today + 20.
            Assert.Equal(today.AddDays(20), tenant.SubscriptionEndDateUtc.Value.Date);

            tenant.SubscriptionEndDateUtc = null;
            // With no end date the remaining count is -1, and extending is refused with an
            // ArgumentException.
            Assert.Equal(-1, tenant.CalculateRemainingHoursCount());
            Assert.ThrowsAny<ArgumentException>(() => tenant.UpdateSubscriptionDateForPayment(PaymentPeriodType.Monthly, EditionPaymentType.Extend));
        }

        [Fact]
        public async Task Subscription_payment_upgrade_price_and_end()
        {
            var free = await CreateEditionAsync(new SubscribableEdition { DisplayName = "Free" });
            var basic = await CreateEditionAsync(new SubscribableEdition { DisplayName = "Basic", MonthlyPrice = 30, ExpiringEditionId = free.Id, TrialDayCount = 5 });
            var pro = await CreateEditionAsync(new SubscribableEdition { DisplayName = "Pro", MonthlyPrice = 60 });
            var tenantManager = Resolve<TenantManager>();

            // 30 more per 30-day period is 1 a day, 1/24 an hour.
            Assert.Equal(2m, decimal.Round(tenantManager.GetUpgradePrice(basic, pro, 48, PaymentPeriodType.Monthly), 6));

            // Basic has trial days, so a trial on it is accepted, unlike the paid edition in the
            // rollback test.
            var tenantId = await CreateTenantAsync("sub", "a@sub.test", basic.Id, trial: true, endDate: Clock.Now.AddDays(-1));
            await WithUnitOfWorkAsync(async () =>
            {
                // With no payment period the update is recorded as a manual payment; with Monthly
                // it becomes recurring automatic and the tenant leaves its trial.
                var manual = await tenantManager.UpdateTenantAsync(tenantId, true, false, null, pro.Id, EditionPaymentType.BuyNow);
                Assert.Equal(SubscriptionPaymentType.Manual, manual.SubscriptionPaymentType);
                Assert.Equal(pro.Id, manual.EditionId);
                var recurring = await tenantManager.UpdateTenantAsync(tenantId, true, null, PaymentPeriodType.Monthly, basic.Id, EditionPaymentType.Extend);
                Assert.Equal(SubscriptionPaymentType.RecurringAutomatic, recurring.SubscriptionPaymentType);
                Assert.False(recurring.IsInTrialPeriod);
            });

            await WithUnitOfWorkAsync(async () =>
            {
                var tenant = await tenantManager.GetByIdAsync(tenantId);
                tenant.SubscriptionEndDateUtc = Clock.Now.AddDays(-1);
                // The edition passed is the one being ended: free, with no price, gives
                // AlreadyFreeEdition, while basic succeeds and moves the tenant to basic's
                // expiring edition, free, with its end date cleared.
                Assert.Equal(EndSubscriptionResult.AlreadyFreeEdition, await tenantManager.EndSubscriptionAsync(tenant, free, Clock.Now));
                Assert.Equal(EndSubscriptionResult.Success, await tenantManager.EndSubscriptionAsync(tenant, basic, Clock.Now));
            });

            await WithUnitOfWorkAsync(async () =>
            {
                var tenant = await tenantManager.GetByIdAsync(tenantId);
                Assert.Equal(free.Id, tenant.EditionId);
                Assert.Null(tenant.SubscriptionEndDateUtc);
                // All editions come back, in the order they were inserted.
                Assert.Equal(new[] { "Free", "Basic", "Pro" }, (await Resolve<EditionManager>().GetAllAsync()).Select(e => e.DisplayName).ToArray());
            });
        }

        [Fact]
        public async Task Update_copies_edition_settings_to_tenant_when_host_theme_is_used()
        {
            var key = AppSettings.ExternalLoginSetting.Google_ClientId;
            var edition = await CreateEditionAsync(new SubscribableEdition { DisplayName = "Themed", AppSettings = new Dictionary<string, string> { [key] = "edition-client" } });
            var tenantId = await CreateTenantAsync("themed", "a@themed.test", edition.Id);
            var settingManager = Resolve<ISettingManager>();

            await WithUnitOfWorkAsync(async () => await Resolve<TenantManager>().UpdateAsync(await Resolve<TenantManager>().GetByIdAsync(tenantId)));
            // Without UseHostDefaultTenantTheme an update copies nothing, so the tenant reads the
            // setting's empty default.
            Assert.Equal("", await settingManager.GetSettingValueForTenantAsync(key, tenantId));

            // Once the host setting is true, an update copies the edition's AppSettings into the
            // tenant's own settings.
            await settingManager.ChangeSettingForApplicationAsync(AppSettings.TenantManagement.UseHostDefaultTenantTheme, "true");
            await WithUnitOfWorkAsync(async () => await Resolve<TenantManager>().UpdateAsync(await Resolve<TenantManager>().GetByIdAsync(tenantId)));
            Assert.Equal("edition-client", await settingManager.GetSettingValueForTenantAsync(key, tenantId));
        }

        [Fact]
        public async Task Admin_is_user_one_of_the_current_tenant_filter()
        {
            var tenantId = await CreateTenantAsync("first", "admin@first.test");
            // Under the new tenant's filter, GetAdminAsync must return the admin created with the
            // tenant.
            await WithUnitOfWorkAsync(tenantId, async () => Assert.Equal("admin@first.test", (await Resolve<UserManager>().GetAdminAsync()).EmailAddress));
        }

        [Fact]
        public void Active_payment_gateways_come_from_configuration()
        {
            var configuration = Resolve<IAppConfigurationAccessor>().Configuration;
            // Writes the gateway switches into the shared configuration: Stripe on and Paypal off,
            // so only Stripe is expected.
            configuration["Payment:Stripe:IsActive"] = "true";
            configuration["Payment:Paypal:IsActive"] = "false";

            var gateways = Resolve<IPaymentGatewayStore>().GetActiveGateways();

            var gateway = Assert.Single(gateways);
            Assert.Equal("Stripe", gateway.GatewayType);
            // A gateway's Setting is the localized text keyed by its type name.
            Assert.Equal(Resolve<ILocalizationManager>().GetString(ComplianceConsts.LocalizationSourceName, "Stripe"), gateway.Setting);
        }
    }
}
