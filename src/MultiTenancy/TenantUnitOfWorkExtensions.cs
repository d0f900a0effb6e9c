using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;

namespace Peltafen.Compliance.MultiTenancy
{
    public static class TenantUnitOfWorkExtensions
    {
        /// <summary>
        /// Runs the action for each tenant that matches, each in a unit of work of its own; an
        /// exception from the action ends the loop, so an action that must not stop the others
        /// catches its own.
        /// </summary>
        public static async Task WithEachTenantInSeparateUnitOfWork(this IUnitOfWorkManager unitOfWorkManager,
            IRepository<Tenant> tenantRepository, Func<Tenant, bool> predicate, Func<Tenant, Task> action)
        {
            // Read in a unit of work of its own, so the caller's unit of work holds no transaction
            // that the tenants' units of work would have to wait for or be rolled back with.
            List<int> tenantIds;
            using (var uow = unitOfWorkManager.Begin(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                tenantIds = tenantRepository.GetAllIncluding(t => t.Edition).ToList().Where(predicate).Select(t => t.Id).ToList();
                await uow.CompleteAsync();
            }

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
