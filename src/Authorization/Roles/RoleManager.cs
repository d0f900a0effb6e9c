/*
 * Closes ABP's role manager over the application's Role and User types without adding members.
 */
using System.Collections.Generic;
using Abp.Authorization;
using Abp.Authorization.Roles;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Zero.Configuration;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Logging;
using Peltafen.Compliance.Authorization.Users;

namespace Peltafen.Compliance.Authorization.Roles
{
    public class RoleManager : AbpRoleManager<Role, User>
    {
        /// <summary>
        /// Takes the concrete RoleStore rather than a store interface. It forwards that store, the
        /// identity validators, normalizer, error describer, logger, permission manager, role
        /// management configuration, permission repository and unit-of-work manager to the base in
        /// the same order.
        /// </summary>
        public RoleManager(
            RoleStore store,
            IEnumerable<IRoleValidator<Role>> roleValidators,
            ILookupNormalizer keyNormalizer,
            IdentityErrorDescriber errors,
            ILogger<RoleManager<Role>> logger,
            IPermissionManager permissionManager,
            IRoleManagementConfig roleManagementConfig,
            IRepository<RolePermissionSetting, long> rolePermissionRepository,
            IUnitOfWorkManager unitOfWorkManager)
            : base(store, roleValidators, keyNormalizer, errors, logger, permissionManager, roleManagementConfig, rolePermissionRepository, unitOfWorkManager)
        {
        }
    }
}
