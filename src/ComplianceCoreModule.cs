/*
 * Sets up the core module across the framework's three startup phases. PreInitialize runs before
 * any module's Initialize and only configures: it adds providers for authorization, features,
 * settings, notifications, webhooks and dynamic entity properties, swaps several framework
 * services for the app's own, and sets up localization, AutoMapper and the friend cache.
 * Initialize registers this assembly's types by convention and adds one named chat client manager.
 * PostInitialize runs once every module has initialized; it sets the static roles and hands two
 * subscription workers to the background worker manager.
 */
using Peltafen.Compliance.Authorization;
using Abp.AspNetZeroCore;
using Abp.AutoMapper;
using Abp.Configuration.Startup;
using Abp.BackgroundJobs;
using Abp.Dependency;
using Abp.Localization.Dictionaries.Xml;
using Abp.Localization.Sources;
using Abp.MailKit;
using Abp.Modules;
using Abp.Net.Mail.Smtp;
using Abp.RealTime;
using Abp.Reflection.Extensions;
using Abp.Threading.BackgroundWorkers;
using Abp.Timing;
using Abp.Zero;
using Abp.Zero.Configuration;
using Abp.Zero.Ldap;
using Castle.Core.Logging;
using Castle.MicroKernel.Registration;
using Peltafen.Compliance.Authorization.Delegation;
using Peltafen.Compliance.Chat;
using Peltafen.Compliance.Configuration;
using Peltafen.Compliance.Documents.Zoho;
using Peltafen.Compliance.DynamicEntityProperties;
using Peltafen.Compliance.EntityHistory;
using Peltafen.Compliance.Debugging;
using Peltafen.Compliance.Features;
using Peltafen.Compliance.Friendships.Cache;
using Peltafen.Compliance.Localization;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.MultiTenancy.Payments;
using Peltafen.Compliance.Net.Emailing;
using Peltafen.Compliance.Net.Sms;
using Peltafen.Compliance.Notifications;
using Peltafen.Compliance.WebHooks;
using Peltafen.Compliance.Timing;

namespace Peltafen.Compliance
{
    /// <summary>
    /// The framework initializes each module listed here before this one, so their configuration
    /// and services exist when the phases below run.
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
            // Swaps the framework's multi-tenancy configuration for the custom one; the framework
            // registered its own before any module, so the custom one is made the default.
            IocManager.IocContainer.Register(Component.For<IMultiTenancyConfig>().ImplementedBy<CustomMultiTenancyConfig>().IsDefault());

            //Adding authorization providers
            Configuration.Authorization.Providers.Add<AppAuthorizationProvider>();

            //Adding layered error codes
            ExceptionCodeDictionary.InitializeDictionary();

            //Adding feature providers
            Configuration.Features.Providers.Add<AppFeatureProvider>();

            //Adding setting providers
            Configuration.Settings.Providers.Add<AppSettingProvider>();
            // Zoho setting definitions are added to the same setting configuration as the app's
            // own.
            Configuration.Settings.Providers.Add<ZohoSettingProvider>();

            ComplianceLocalizationConfigurer.Configure(Configuration.Localization);

            Configuration.Notifications.Providers.Add<AppNotificationProvider>();
            Configuration.Notifications.Notifiers.Add<EmailRealTimeNotifier>();
            Configuration.Webhooks.Providers.Add<AppWebhookDefinitionProvider>();
            Configuration.DynamicEntityProperties.Providers.Add<AppDynamicEntityPropertyDefinitionProvider>();
            Configuration.CustomConfigProviders.Add(new EntityHistoryConfigProvider());

            // ReplaceService makes each interface resolve to the given class. The transient ones
            // are built anew on each resolve, while the job manager is given no lifestyle and
            // takes ReplaceService's default.
            Configuration.ReplaceService<ISmtpEmailSenderConfiguration, ComplianceSmtpEmailSenderConfiguration>(DependencyLifeStyle.Transient);
            Configuration.ReplaceService<IMailKitSmtpBuilder, ComplianceMailKitSmtpBuilder>(DependencyLifeStyle.Transient);
            Configuration.ReplaceService<IBackgroundJobManager, MyBackgroundJobManager>();
            Configuration.ReplaceService<IChatCommunicator, NullChatCommunicator>(DependencyLifeStyle.Transient);
            Configuration.ReplaceService<ISmsSender, SmsSender>(DependencyLifeStyle.Transient);

            //Adding custom AutoMapper configuration
            Configuration.Modules.AbpAutoMapper().Configurators.Add(CustomDtoMapper.CreateMappings);

            //Adding localization sources for domains
            Configuration.Localization.Sources.Extensions.Add(
                new LocalizationSourceExtensionInfo("Backend", new XmlEmbeddedFileLocalizationDictionaryProvider(
                    typeof(ComplianceCoreModule).GetAssembly(), "Peltafen.Compliance.Localization.SourceFiles")));

            // Entries in the friend cache expire after FriendCacheItem.DefaultSlidingExpireTime
            // without access, and each read restarts that period.
            Configuration.Caching.Configure(FriendCacheItem.CacheName, cache =>
            {
                cache.DefaultSlidingExpireTime = FriendCacheItem.DefaultSlidingExpireTime;
            });
        }

        public override void Initialize()
        {
            // Picks up this assembly's types that follow the framework's dependency conventions,
            // such as AppFolders through its ISingletonDependency marker.
            IocManager.RegisterAssemblyByConvention(typeof(ComplianceCoreModule).GetAssembly());
            // Registered as a singleton, so every resolve of the chat channel's client manager
            // gets the same instance.
            IocManager.IocContainer.Register(Component.For<IOnlineClientManager<ChatChannel>>().ImplementedBy<ChatOnlineClientManager>().Named("ChatChannelOnlineClientManager").LifestyleSingleton());
        }

        public override void PostInitialize()
        {
            //Configure Roles
            AppRoleConfig.Configure(Configuration.Modules.Zero().RoleManagement.StaticRoles);

            // The workers are resolved only here, after every module has initialized, so their
            // dependencies are already registered when the worker manager takes them.
            var workerManager = IocManager.Resolve<IBackgroundWorkerManager>();
            workerManager.Add(IocManager.Resolve<SubscriptionExpirationCheckWorker>());
            workerManager.Add(IocManager.Resolve<SubscriptionExpireEmailNotifierWorker>());
        }
    }
}
