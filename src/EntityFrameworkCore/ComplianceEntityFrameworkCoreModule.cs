using Abp.EntityFrameworkCore;
using Abp.Modules;
using Abp.Reflection.Extensions;
using Castle.Windsor.MsDependencyInjection;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Peltafen.Compliance.Configuration;
using Peltafen.Compliance.Identity;

namespace Peltafen.Compliance.EntityFrameworkCore
{
    /// <summary>
    /// The data layer: ComplianceDbContext on SQLite, with the connection string "Default" of the
    /// application's configuration, and the identity services over it.
    /// </summary>
    [DependsOn(
        typeof(ComplianceCoreModule),
        typeof(AbpEntityFrameworkCoreModule))]
    public class ComplianceEntityFrameworkCoreModule : AbpModule
    {
        public override void PreInitialize()
        {
            Configuration.Modules.AbpEfCore().AddDbContext<ComplianceDbContext>(
                (options, connectionString) => options.UseSqlite(connectionString));
        }

        public override void Initialize()
        {
            IocManager.RegisterAssemblyByConvention(typeof(ComplianceEntityFrameworkCoreModule).GetAssembly());
            EfCoreRepositoryRegistrar.RegisterRepositories<ComplianceDbContext>(IocManager);

            if (string.IsNullOrEmpty(Configuration.DefaultNameOrConnectionString))
            {
                Configuration.DefaultNameOrConnectionString = IocManager.Resolve<IAppConfigurationAccessor>()
                    .Configuration.GetConnectionString("Default");
            }

            var services = new ServiceCollection();
            IdentityRegistrar.Register(services);
            WindsorRegistrationHelper.CreateServiceProvider(IocManager.IocContainer, services);
        }
    }
}
