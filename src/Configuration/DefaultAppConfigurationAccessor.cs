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
    }
}
