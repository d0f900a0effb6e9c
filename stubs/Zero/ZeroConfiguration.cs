// Stand-in for Abp.ZeroCore's configuration and modules (packages not served): static roles of
// Configuration.Modules.Zero(), AbpZeroCoreModule with the stores it puts behind Abp's services,
// and plain AbpZeroLdapModule / AbpAspNetZeroCoreModule (no LDAP server here).
using System.Collections.Generic;
using Abp.Configuration;
using Abp.Configuration.Startup;
using Abp.Dependency;
using Abp.Modules;
using Abp.MultiTenancy;
using Abp.Zero.Configuration;

namespace Abp.Zero.Configuration
{
    public class StaticRoleDefinition
    {
        public string RoleName { get; }

        public string RoleDisplayName { get; }

        public MultiTenancySides Side { get; }

        public bool GrantAllPermissionsByDefault { get; set; }

        public List<string> GrantedPermissions { get; } = new List<string>();

        public StaticRoleDefinition(string roleName, MultiTenancySides side, bool grantAllPermissionsByDefault = false)
            : this(roleName, roleName, side, grantAllPermissionsByDefault)
        {
        }

        public StaticRoleDefinition(string roleName, string roleDisplayName, MultiTenancySides side, bool grantAllPermissionsByDefault = false)
        {
            RoleName = roleName;
            RoleDisplayName = roleDisplayName;
            Side = side;
            GrantAllPermissionsByDefault = grantAllPermissionsByDefault;
        }
    }

    public interface IRoleManagementConfig
    {
        List<StaticRoleDefinition> StaticRoles { get; }
    }

    public class RoleManagementConfig : IRoleManagementConfig
    {
        public List<StaticRoleDefinition> StaticRoles { get; } = new List<StaticRoleDefinition>();
    }

    public interface IAbpZeroConfig
    {
        /// <summary>
        /// Only RoleManagement is offered here. The Abp.ZeroCore interface also carries user,
        /// language and entity-type configuration, and code reaching for those finds no such
        /// members in this stub.
        /// </summary>
        IRoleManagementConfig RoleManagement { get; }
    }

    public class AbpZeroConfig : IAbpZeroConfig
    {
        public AbpZeroConfig(IRoleManagementConfig roleManagement)
        {
            RoleManagement = roleManagement;
        }

        public IRoleManagementConfig RoleManagement { get; }
    }

    public static class ModuleZeroConfigurationExtensions
    {
        public static IAbpZeroConfig Zero(this IModuleConfigurations moduleConfigurations)
        {
            return moduleConfigurations.AbpConfiguration.Get<IAbpZeroConfig>();
        }
    }
}

namespace Abp.Zero
{
    [DependsOn(typeof(AbpKernelModule))]
    public class AbpZeroCoreModule : AbpModule
    {
        public override void PreInitialize()
        {
            IocManager.Register<IRoleManagementConfig, RoleManagementConfig>();
            IocManager.Register<IAbpZeroConfig, AbpZeroConfig>();

            Configuration.ReplaceService<ISettingStore, Abp.Configuration.SettingStore>(DependencyLifeStyle.Transient);
            Configuration.ReplaceService<Abp.BackgroundJobs.IBackgroundJobStore, Abp.BackgroundJobs.BackgroundJobStore>(DependencyLifeStyle.Transient);
            Configuration.ReplaceService<Abp.Notifications.INotificationStore, Abp.Notifications.NotificationStore>(DependencyLifeStyle.Transient);
            Configuration.ReplaceService<Abp.Webhooks.IWebhookSubscriptionsStore, Abp.Webhooks.WebhookSubscriptionsStore>(DependencyLifeStyle.Transient);
            Configuration.ReplaceService<Abp.Webhooks.IWebhookEventStore, Abp.Webhooks.WebhookEventStore>(DependencyLifeStyle.Transient);
            Configuration.ReplaceService<Abp.Webhooks.IWebhookSendAttemptStore, Abp.Webhooks.WebhookSendAttemptStore>(DependencyLifeStyle.Transient);
        }

        public override void Initialize()
        {
            IocManager.RegisterAssemblyByConvention(typeof(AbpZeroCoreModule).Assembly);
        }
    }

    namespace Ldap
    {
        [DependsOn(typeof(AbpZeroCoreModule))]
        public class AbpZeroLdapModule : AbpModule
        {
        }
    }
}

namespace Abp.AspNetZeroCore
{
    [DependsOn(typeof(AbpKernelModule))]
    public class AbpAspNetZeroCoreModule : AbpModule
    {
    }
}
