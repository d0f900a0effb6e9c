/*
 * Closes ABP's role store over the application's Role and User types and hands the role repository
 * and unit-of-work manager to the base unchanged.
 */
using Abp.Authorization.Roles;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Peltafen.Compliance.Authorization.Users;

namespace Peltafen.Compliance.Authorization.Roles
{
    public class RoleStore : AbpRoleStore<Role, User>
    {
        public RoleStore(IUnitOfWorkManager unitOfWorkManager, IRepository<Role> roleRepository)
            : base(unitOfWorkManager, roleRepository)
        {
        }
    }
}
