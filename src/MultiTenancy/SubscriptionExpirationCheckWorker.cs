/*
 * Periodic singleton worker that ends expired subscriptions: inside one unit of work it visits
 * every tenant that has an end date and asks TenantManager.EndSubscriptionAsync to close it, then
 * reports every tenant whose result was not Success.
 */
using System;
using System.Collections.Generic;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Threading;
using Abp.Threading.BackgroundWorkers;
using Abp.Timing;
using Peltafen.Compliance.Editions;
using Microsoft.Extensions.Configuration;
using Peltafen.Compliance.Configuration;

namespace Peltafen.Compliance.MultiTenancy
{
    public partial class SubscriptionExpirationCheckWorker : PeriodicBackgroundWorkerBase, ISingletonDependency
    {
        protected override void DoWork()
        {
            UnitOfWorkManager.WithUnitOfWork(() =>
            {
                // One timestamp is taken up front so every tenant is judged against the same
                // moment.
                var utcNow = Clock.Now;
                var failedTenancyNames = new List<string>();

                 AsyncHelper.RunSync(() => WithEachTenantInSeparateUnitOfWork(
                    x => !x.HasUnlimitedTimeSubscription(),
                    async tenant =>
                    {
                        var result = await TenantManager.EndSubscriptionAsync(tenant, tenant.Edition as SubscribableEdition, utcNow);
                        // A non-success result is only recorded, so one tenant's failure does not
                        // stop the others from being processed.
                        if (result != EndSubscriptionResult.Success)
                        {
                            Logger.Warn($"Could not end subscription of tenant {tenant.TenancyName}. Result: {result}");
                            failedTenancyNames.Add(tenant.TenancyName);
                        }
                    })
                );

                // The exception is raised after the loop and lists every failed tenancy name
                // together with the check time.
                if (failedTenancyNames.Count > 0)
                {
                    throw new ApplicationException($"End subscription attempt for these tenants was failed: {string.Join(", ", failedTenancyNames)} at {utcNow}");
                }
            });
        }
    }
}
