/*
 * Builds the layered configuration sources and returns the builder unbuilt, so callers can still
 * add sources on top.
 */
using Abp.Extensions;
using Abp.Reflection.Extensions;
using Microsoft.Extensions.Configuration;

namespace Peltafen.Compliance.Configuration
{
    public static class AppConfigurationBuilderProvider
    {
        /// <summary>
        /// Later sources override earlier ones: appsettings.json, appsettings.{environmentName}.json,
        /// environment variables, then user secrets when asked. Missing files are skipped.
        /// </summary>
        public static IConfigurationBuilder Get(string path, string environmentName = null, bool addUserSecrets = false)
        {
            // The base path decides where both JSON files are looked up; with reloadOnChange
            // false, edits made after startup are not picked up.
            var builder = new ConfigurationBuilder()
                .SetBasePath(path)
                .AddJsonFile("appsettings.json", optional: true, reloadOnChange: false);

            // A null, empty or whitespace name adds no environment file; for example, "Staging"
            // adds appsettings.Staging.json.
            if (!environmentName.IsNullOrWhiteSpace())
            {
                builder = builder.AddJsonFile($"appsettings.{environmentName}.json", optional: true);
            }

            builder = builder.AddEnvironmentVariables();

            if (addUserSecrets)
            {
                // Secrets are found through the UserSecretsId of the assembly that holds this
                // class, and optional avoids a failure when there is none.
                builder.AddUserSecrets(typeof(AppConfigurationBuilderProvider).GetAssembly(), optional: true);
            }

            return builder;
        }
    }
}
