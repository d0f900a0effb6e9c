using System.Collections.Generic;
using Abp.MultiTenancy;
using Abp.Zero.Configuration;
using Peltafen.Compliance.Authorization.Roles;

namespace Peltafen.Compliance.Authorization
{
    public static class AppRoleConfig
    {
        /// <summary>
        /// The admin of the host and the admin and user of each tenant are static roles.
        /// </summary>
        public static void Configure(List<StaticRoleDefinition> staticRoles)
        {
            staticRoles.Add(new StaticRoleDefinition(StaticRoleNames.Host.Admin, MultiTenancySides.Host, grantAllPermissionsByDefault: true));
            staticRoles.Add(new StaticRoleDefinition(StaticRoleNames.Tenants.Admin, MultiTenancySides.Tenant, grantAllPermissionsByDefault: true));
            staticRoles.Add(new StaticRoleDefinition(StaticRoleNames.Tenants.User, MultiTenancySides.Tenant));
        }
    }
}
