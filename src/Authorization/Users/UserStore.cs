/*
 * Closes ABP's user store over Role and User. The users, roles and user-role links each come from
 * their own repository, and all of them are handed to the base with the unit-of-work manager.
 */
using Abp.Authorization.Users;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Peltafen.Compliance.Authorization.Roles;

namespace Peltafen.Compliance.Authorization.Users
{
    public class UserStore : AbpUserStore<Role, User>
    {
        public UserStore(
            IUnitOfWorkManager unitOfWorkManager,
            IRepository<User, long> userRepository,
            IRepository<Role> roleRepository,
            IRepository<UserRole, long> userRoleRepository)
            : base(unitOfWorkManager, userRepository, roleRepository, userRoleRepository)
        {
        }
    }
}
