/*
 * Binds ABP's permission checker to the application's Role and User types; both dependencies go
 * straight to the base.
 */
using Abp.Authorization;
using Peltafen.Compliance.Authorization.Roles;
using Peltafen.Compliance.Authorization.Users;

namespace Peltafen.Compliance.Authorization
{
    public class PermissionChecker : PermissionChecker<Role, User>
    {
        public PermissionChecker(UserManager userManager, Abp.Domain.Uow.IUnitOfWorkManager unitOfWorkManager)
            : base(userManager, unitOfWorkManager)
        {
        }
    }
}
