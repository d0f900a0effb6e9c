/*
 * Gives the configuration root that the writer reloads and the settings read.
 */
using Microsoft.Extensions.Configuration;

namespace Peltafen.Compliance.Configuration
{
    public interface IAppConfigurationAccessor
    {
        IConfigurationRoot Configuration { get; }
    }
}
