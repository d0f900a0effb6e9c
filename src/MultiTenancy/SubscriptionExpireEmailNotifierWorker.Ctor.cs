/*
 * Sets up the worker that warns of ending subscriptions by e-mail. It holds the tenant repository,
 * the user manager and the subscription expire e-mail notifier, and the constructor sets its timer
 * to fire once a day. The private helper passes the tenant repository to the shared extension,
 * which hands each tenant matching the predicate to the action inside a fresh unit of work.
 */
using System;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using Abp.Threading.Timers;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.MultiTenancy.EmailNotifier;

namespace Peltafen.Compliance.MultiTenancy
{
    public partial class SubscriptionExpireEmailNotifierWorker
    {
        /// <summary>
        /// 24 hours × 3,600,000 ms = 86,400,000 ms per check.
        /// </summary>
        private const int CheckPeriodAsMilliseconds = 1 * 60 * 60 * 1000 * 24; //1 day

        private readonly IRepository<Tenant> _tenantRepository;
        private readonly ISubscriptionExpireEmailNotifier _subscriptionExpireEmailNotifier;

        /// <summary>
        /// Public and settable, so it can be reassigned after construction, and the constructor
        /// fills it too.
        /// </summary>
        public UserManager UserManager { get; set; }

        public SubscriptionExpireEmailNotifierWorker(
            AbpTimer timer,
            IRepository<Tenant> tenantRepository,
            UserManager userManager,
            ISubscriptionExpireEmailNotifier subscriptionExpireEmailNotifier)
            : base(timer)
        {
            _tenantRepository = tenantRepository;
            UserManager = userManager;
            _subscriptionExpireEmailNotifier = subscriptionExpireEmailNotifier;
            Timer.Period = CheckPeriodAsMilliseconds;
            LocalizationSourceName = ComplianceConsts.LocalizationSourceName;
        }

        private Task WithEachTenantInSeparateUnitOfWork(Func<Tenant, bool> predicate, Func<Tenant, Task> action)
        {
            return UnitOfWorkManager.WithEachTenantInSeparateUnitOfWork(_tenantRepository, predicate, action);
        }
    }
}
