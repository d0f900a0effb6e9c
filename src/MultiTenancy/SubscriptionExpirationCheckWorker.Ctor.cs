/*
 * Sets up the subscription expiration worker. It gets a timer, the tenant repository and the
 * tenant manager, and the constructor sets the timer to fire once a day. Its helper runs an action
 * for each tenant matching a predicate, each in a unit of work of its own.
 */
using System;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using Abp.Threading.Timers;

namespace Peltafen.Compliance.MultiTenancy
{
    public partial class SubscriptionExpirationCheckWorker
    {
        /// <summary>
        /// 1 × 60 × 60 × 1000 × 24 = 86,400,000 ms, well inside int range.
        /// </summary>
        private const int CheckPeriodAsMilliseconds = 1 * 60 * 60 * 1000 * 24; //1 day

        private readonly IRepository<Tenant> _tenantRepository;

        public TenantManager TenantManager { get; set; }

        public SubscriptionExpirationCheckWorker(AbpTimer timer, IRepository<Tenant> tenantRepository, TenantManager tenantManager)
            : base(timer)
        {
            _tenantRepository = tenantRepository;
            TenantManager = tenantManager;
            Timer.Period = CheckPeriodAsMilliseconds;
            LocalizationSourceName = ComplianceConsts.LocalizationSourceName;
        }

        private Task WithEachTenantInSeparateUnitOfWork(Func<Tenant, bool> predicate, Func<Tenant, Task> action)
        {
            return UnitOfWorkManager.WithEachTenantInSeparateUnitOfWork(_tenantRepository, predicate, action);
        }
    }
}
