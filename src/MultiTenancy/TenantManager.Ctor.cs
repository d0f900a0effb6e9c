/*
 * Constructs TenantManager with the services it uses: unit of work manager, role manager, edition
 * manager, edition repository, cache manager and user e-mailer. The tenant repository goes to the
 * base class. The host data synchronization services are gathered from the IoC resolver, not
 * injected one by one.
 */
using System.Collections.Generic;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Runtime.Caching;
using Peltafen.Compliance.Authorization.Roles;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Editions;

namespace Peltafen.Compliance.MultiTenancy
{
    public partial class TenantManager
    {
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly RoleManager _roleManager;
        private readonly EditionManager _editionManager;
        private readonly IEnumerable<IHostDataSyncronizationService> _hostDataSyncronizationServices;
        private readonly IUserEmailer _userEmailer;

        /// <summary>
        /// Settable as well as set in the constructor, so it can be replaced after construction.
        /// </summary>
        public UserManager UserManager { get; set; }

        public TenantManager(
            IRepository<Tenant> tenantRepository,
            IUnitOfWorkManager unitOfWorkManager,
            RoleManager roleManager,
            EditionManager editionManager,
            IRepository<SubscribableEdition> editionRepository,
            ICacheManager cacheManager,
            IIocResolver iocResolver,
            IUserEmailer userEmailer)
            : base(tenantRepository)
        {
            _unitOfWorkManager = unitOfWorkManager;
            _roleManager = roleManager;
            _editionManager = editionManager;
            _editionRepository = editionRepository;
            _cacheManager = cacheManager;
            // Resolves every registered IHostDataSyncronizationService once, at construction. The
            // resulting collection is kept for this manager's lifetime.
            _hostDataSyncronizationServices = iocResolver.ResolveAll<IHostDataSyncronizationService>();
            _userEmailer = userEmailer;
        }
    }
}
