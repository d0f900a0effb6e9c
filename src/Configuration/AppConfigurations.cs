/*
 * Builds the application's configuration root from a base path and an optional environment name.
 * It then hands both the builder and the built root to the Azure Key Vault configurer.
 */
using Microsoft.Extensions.Configuration;

namespace Peltafen.Compliance.Configuration
{
    public static class AppConfigurations
    {
        public static IConfigurationRoot Get(string path, string environmentName = null, bool addUserSecrets = false)
        {
            var builder = AppConfigurationBuilderProvider.Get(path, environmentName, addUserSecrets);
            // This root is built before Configure runs, so it holds only the sources the builder
            // provider added.
            var newConfigurationRoot = builder.Build();
            var azureKeyVaultConfigurer = new AppAzureKeyVaultConfigurer();
            azureKeyVaultConfigurer.Configure(builder, newConfigurationRoot);
            return newConfigurationRoot;
        }
    }
}
