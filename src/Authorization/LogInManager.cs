/*
 * Binds ABP's login manager to the application's Tenant, Role and User types and adds no behavior
 * of its own.
 */
using Abp.Authorization;
using Peltafen.Compliance.Authorization.Roles;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.MultiTenancy;

namespace Peltafen.Compliance.Authorization
{
    public class LogInManager : AbpLogInManager<Tenant, Role, User>
    {
        public LogInManager(UserManager userManager) : base(userManager)
        {
        }
    }
}
