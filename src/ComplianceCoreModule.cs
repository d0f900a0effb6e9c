using Peltafen.Compliance.Authorization;
using Abp.AspNetZeroCore;
using Abp.AutoMapper;
using Abp.Configuration.Startup;
using Abp.Localization.Sources;
using Abp.MailKit;
using Abp.Modules;
using Abp.Reflection.Extensions;
using Abp.Timing;
using Abp.Zero;
using Abp.Zero.Configuration;
using Abp.Zero.Ldap;
using Castle.Core.Logging;
using Peltafen.Compliance.Authorization.Delegation;
using Peltafen.Compliance.Configuration;
using Peltafen.Compliance.Debugging;
using Peltafen.Compliance.Features;
using Peltafen.Compliance.Friendships.Cache;
using Peltafen.Compliance.Localization;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.MultiTenancy.Payments;
using Peltafen.Compliance.Notifications;
using Peltafen.Compliance.Timing;

namespace Peltafen.Compliance
{
    /// <summary>
    /// Listed modules initialize before this one, so their configuration is available in each phase
    /// below.
    /// </summary>
    [DependsOn(
        typeof(ComplianceCoreSharedModule),
        typeof(AbpZeroCoreModule),
        typeof(AbpZeroLdapModule),
        typeof(AbpAutoMapperModule),
        typeof(AbpAspNetZeroCoreModule),
        typeof(AbpMailKitModule)
    )]
    public class ComplianceCoreModule : AbpModule
    {
        public override void PreInitialize()
        {
            //Adding authorization providers
            Configuration.Authorization.Providers.Add<AppAuthorizationProvider>();

            //Adding layered error codes
            ExceptionCodeDictionary.InitializeDictionary();

            //Adding feature providers
            Configuration.Features.Providers.Add<AppFeatureProvider>();

            //Adding setting providers
            Configuration.Settings.Providers.Add<AppSettingProvider>();

            //Adding custom AutoMapper configuration
            Configuration.Modules.AbpAutoMapper().Configurators.Add(CustomDtoMapper.CreateMappings);

            //Adding localization sources for domains
            Configuration.Localization.Sources.Extensions.Add(
                new LocalizationSourceExtensionInfo("Backend", ComplianceConsts.LocalizationSourceName));

            // Applies the friend cache item's sliding expiration to that named cache only; other
            // caches keep their defaults.
            Configuration.Caching.Configure(FriendCacheItem.CacheName, cache =>
            {
                cache.DefaultSlidingExpireTime = FriendCacheItem.DefaultSlidingExpireTime;
            });
        }

        public override void Initialize()
        {
            // Registers this assembly's conventional dependencies, including the singleton job
            // manager and app folders.
            IocManager.RegisterAssemblyByConvention(typeof(ComplianceCoreModule).GetAssembly());
        }

        /// <summary>
        /// Runs after every module has initialized, so static roles are configured against the
        /// completed Zero settings.
        /// </summary>
        public override void PostInitialize()
        {
            //Configure Roles
            AppRoleConfig.Configure(Configuration.Modules.Zero().RoleManagement.StaticRoles);

            // Swaps the framework's multi-tenancy configuration for the custom one; any resolution
            // after this point gets the replacement.
            Configuration.ReplaceService<IMultiTenancyConfig, CustomMultiTenancyConfig>();
        }
    }
}
