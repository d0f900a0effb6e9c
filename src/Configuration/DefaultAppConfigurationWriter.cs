/*
 * Gives the singleton configuration writer a settable Castle logger, which the container can fill
 * by property injection.
 */
using Abp.Dependency;
using Castle.Core.Logging;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Peltafen.Compliance.Configuration
{
    public partial class DefaultAppConfigurationWriter : IAppConfigurationWriter, ISingletonDependency
    {
        public ILogger Logger { get; set; }
    }
}
