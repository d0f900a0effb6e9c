// Stand-in for Abp.EntityFrameworkCore's module and configuration (package not served): makes the
// EF unit of work Abp's IUnitOfWork and keeps how each DbContext type is built.
using System;
using System.Collections.Generic;
using Abp.Configuration.Startup;
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.Modules;
using Microsoft.EntityFrameworkCore;

namespace Abp.EntityFrameworkCore
{
    public interface IAbpEfCoreConfiguration
    {
        void AddDbContext<TDbContext>(Action<DbContextOptionsBuilder<TDbContext>, string> optionsAction) where TDbContext : AbpDbContext;

        AbpDbContext CreateDbContext(Type dbContextType, string connectionString);
    }

    public class AbpEfCoreConfiguration : IAbpEfCoreConfiguration
    {
        private readonly Dictionary<Type, Func<string, AbpDbContext>> _factories = new();

        public void AddDbContext<TDbContext>(Action<DbContextOptionsBuilder<TDbContext>, string> optionsAction) where TDbContext : AbpDbContext
        {
            _factories[typeof(TDbContext)] = connectionString =>
            {
                var builder = new DbContextOptionsBuilder<TDbContext>();
                optionsAction(builder, connectionString);
                return (AbpDbContext)Activator.CreateInstance(typeof(TDbContext), builder.Options);
            };
        }

        public AbpDbContext CreateDbContext(Type dbContextType, string connectionString)
        {
            if (!_factories.TryGetValue(dbContextType, out var factory))
            {
                throw new AbpException("No configuration for DbContext " + dbContextType.FullName);
            }

            return factory(connectionString);
        }
    }

    public static class AbpEfCoreConfigurationExtensions
    {
        public static IAbpEfCoreConfiguration AbpEfCore(this IModuleConfigurations configurations)
        {
            return configurations.AbpConfiguration.Get<IAbpEfCoreConfiguration>();
        }
    }

    [DependsOn(typeof(AbpKernelModule))]
    public class AbpEntityFrameworkCoreModule : AbpModule
    {
        public override void PreInitialize()
        {
            IocManager.Register<IAbpEfCoreConfiguration, AbpEfCoreConfiguration>();
            Configuration.ReplaceService<IUnitOfWork, EfCoreUnitOfWork>(DependencyLifeStyle.Transient);
        }

        /// <summary>
        /// Abp's module also finds each AbpDbContext and registers its generic repositories at this
        /// point; this stub does not, and leaves that to
        /// EfCoreRepositoryRegistrar.RegisterRepositories.
        /// </summary>
        public override void Initialize()
        {
            IocManager.RegisterAssemblyByConvention(typeof(AbpEntityFrameworkCoreModule).Assembly);
        }
    }
}
