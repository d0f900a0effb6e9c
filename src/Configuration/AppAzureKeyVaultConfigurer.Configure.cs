using Microsoft.Extensions.Configuration;

namespace Peltafen.Compliance.Configuration
{
    public partial class AppAzureKeyVaultConfigurer
    {
        /// <summary>
        /// Adds the key vault only when "Configuration:AzureKeyVault:IsEnabled" is true. This build
        /// references no key vault configuration provider, so an enabled vault adds no source.
        /// </summary>
        public void Configure(IConfigurationBuilder builder, IConfigurationRoot config)
        {
            var azureKeyVaultEnabled = config.GetValue<bool>("Configuration:AzureKeyVault:IsEnabled");
            if (!azureKeyVaultEnabled)
            {
                return;
            }
        }
    }
}
