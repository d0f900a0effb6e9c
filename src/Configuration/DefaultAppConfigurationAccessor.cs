using System;
using Abp.Dependency;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

namespace Peltafen.Compliance.Configuration
{
    /// <summary>
    /// Singleton, so the whole application shares one configuration root.
    /// </summary>
    public class DefaultAppConfigurationAccessor : IAppConfigurationAccessor, ISingletonDependency
    {
        public IConfigurationRoot Configuration { get; }

        /// <summary>
        /// Reads the appsettings files the host copies beside its assemblies; the environment name
        /// comes from DOTNET_ENVIRONMENT.
        /// </summary>
        public DefaultAppConfigurationAccessor()
        {
            Configuration = AppConfigurations.Get(AppContext.BaseDirectory, Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT"));
        }
    }
}
