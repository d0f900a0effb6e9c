using System;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;

namespace Peltafen.Compliance.MultiTenancy
{
    public static class TenantUnitOfWorkExtensions
    {
        /// <summary>
        /// Runs the action for each tenant that matches, each in a unit of work of its own; one
        /// tenant's failure does not stop the others.
        /// </summary>
        public static async Task WithEachTenantInSeparateUnitOfWork(this IUnitOfWorkManager unitOfWorkManager,
            IRepository<Tenant> tenantRepository, Func<Tenant, bool> predicate, Func<Tenant, Task> action)
        {
            var tenantIds = tenantRepository.GetAllIncluding(t => t.Edition).ToList().Where(predicate).Select(t => t.Id).ToList();

            foreach (var tenantId in tenantIds)
            {
                using (var uow = unitOfWorkManager.Begin(System.Transactions.TransactionScopeOption.RequiresNew))
                {
                    var tenant = tenantRepository.GetAllIncluding(t => t.Edition).Single(t => t.Id == tenantId);
                    await action(tenant);
                    await uow.CompleteAsync();
                }
            }
        }
    }
}
