/*
 * Periodic singleton worker that, on each run, finds tenants whose subscription ends exactly 30
 * days from now and emails each tenant's creator a reminder through the expiry notifier, handling
 * the tenants one at a time in separate units of work.
 */
using System;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Extensions;
using Abp.Threading;
using Abp.Threading.BackgroundWorkers;
using Abp.Timing;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Editions;
using Peltafen.Compliance.Net.Emailing;
using Microsoft.Extensions.Configuration;
using Peltafen.Compliance.Configuration;
using Peltafen.Compliance.MultiTenancy.EmailNotifier;

namespace Peltafen.Compliance.MultiTenancy
{
    public partial class SubscriptionExpireEmailNotifierWorker : PeriodicBackgroundWorkerBase, ISingletonDependency
    {
        protected override void DoWork()
        {
            UnitOfWorkManager.WithUnitOfWork(() =>
            {
                // Only the date part is compared, so a tenant whose end date falls on the day 30
                // days ahead matches whatever its time of day.
                var dateToCheckRemainingDayCount = Clock.Now.AddDays(30).ToDateOnlyUtc();

                AsyncHelper.RunSync(() => WithEachTenantInSeparateUnitOfWork(
                    x => !x.HasUnlimitedTimeSubscription() &&
                         x.SubscriptionEndDateUtc.HasValue &&
                         x.SubscriptionEndDateUtc.Value.ToDateOnlyUtc() == dateToCheckRemainingDayCount,
                    async tenant =>
                    {
                        // Errors are logged per tenant, so one failing lookup or send does not
                        // stop the remaining tenants.
                        try
                        {
                            var adminUser = await UserManager.FindByIdAsync(tenant.CreatorUserId?.ToString());
                            // Tenants whose creator user is not found or has no email address get
                            // no message.
                            if (adminUser?.EmailAddress != null)
                            {
                                // The names below are set on a copy, so the saved user keeps its own.
                                adminUser = new User { Id = adminUser.Id, TenantId = adminUser.TenantId, Name = adminUser.Name, EmailAddress = adminUser.EmailAddress };
                                // With the surname blank, the display name becomes the name plus a
                                // trailing space.
                                adminUser.Surname = "";
                                if (adminUser.Name == null)
                                {
                                    // When the user has no name, the tenant's name is used
                                    // instead.
                                    adminUser.Name = tenant.Name;
                                }
                                // The 30 passed here matches the 30-day offset used to select the
                                // tenant.
                                await _subscriptionExpireEmailNotifier.NotifyAsync(tenant.Id, adminUser.ToUserIdentifier(), adminUser.Name + ' ' + adminUser.Surname , tenant.SubscriptionEndDateUtc.Value, 30);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex.Message, ex);
                        }
                    }));
            });
        }
    }
}
