/*
 * Adds Azure Key Vault as a configuration source and authenticates with DefaultAzureCredential,
 * which tries environment, managed identity and developer credentials in turn.
 */
using System;
using Azure.Identity;
using Microsoft.Extensions.Configuration;

namespace Peltafen.Compliance.Configuration
{
    public partial class AppAzureKeyVaultConfigurer
    {
        /// <summary>
        /// Adds the key vault at "Configuration:AzureKeyVault:Url" only when
        /// "Configuration:AzureKeyVault:IsEnabled" is true.
        /// </summary>
        public void Configure(IConfigurationBuilder builder, IConfigurationRoot config)
        {
            // GetValue<bool> yields false when the key is missing, so the vault stays off by
            // default.
            var azureKeyVaultEnabled = config.GetValue<bool>("Configuration:AzureKeyVault:IsEnabled");
            if (!azureKeyVaultEnabled)
            {
                return;
            }

            // If the Url key is missing, the Uri constructor throws.
            builder.AddAzureKeyVault(new Uri(config["Configuration:AzureKeyVault:Url"]), new DefaultAzureCredential());
        }
    }
}
