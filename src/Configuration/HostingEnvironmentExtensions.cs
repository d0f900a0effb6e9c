/*
 * Lets an ASP.NET Core host load its app configuration from its content root, with
 * environment-specific files chosen by the host's environment name.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

namespace Peltafen.Compliance.Configuration
{
    public static class HostingEnvironmentExtensions
    {   
        public static IConfigurationRoot GetAppConfiguration(this IWebHostEnvironment env)
        {
            return AppConfigurations.Get(env.ContentRootPath, env.EnvironmentName);
        }
    }

  
}
