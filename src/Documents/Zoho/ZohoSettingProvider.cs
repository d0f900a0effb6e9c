using System.Collections.Generic;
using Abp.Configuration;
using Peltafen.Compliance.Configuration;

namespace Peltafen.Compliance.Documents.Zoho
{
    /// <summary>
    /// Names of the settings that tell <see cref="ZohoApiIntegratorService"/> where Zoho is and how
    /// to sign in to it.
    /// </summary>
    public static class ZohoSettingNames
    {
        public const string CreatorApiUrl = "App.Zoho.CreatorApiUrl";
        public const string CreatorDebugApiUrl = "App.Zoho.CreatorDebugApiUrl";
        public const string WriterApiUrl = "App.Zoho.WriterApiUrl";
        public const string WorkDriveApiUrl = "App.Zoho.WorkDriveApiUrl";
        public const string WorkDriveFolderId = "App.Zoho.WorkDriveFolderId";
        public const string OAuthToken = "App.Zoho.OAuthToken";
    }

    /// <summary>
    /// Defines the Zoho settings. Each default is taken from appsettings ("Zoho:CreatorApiUrl",
    /// "Zoho:CreatorDebugApiUrl", "Zoho:WriterApiUrl", "Zoho:WorkDriveApiUrl", "Zoho:WorkDriveFolderId",
    /// "Zoho:OAuthToken") when present, otherwise it is the Zoho address the service has always used.
    /// </summary>
    public class ZohoSettingProvider : SettingProvider
    {
        private readonly IAppConfigurationAccessor _appConfigurationAccessor;

        public ZohoSettingProvider(IAppConfigurationAccessor appConfigurationAccessor)
        {
            _appConfigurationAccessor = appConfigurationAccessor;
        }

        public override IEnumerable<SettingDefinition> GetSettingDefinitions(SettingDefinitionProviderContext context)
        {
            return new[]
            {
                new SettingDefinition(ZohoSettingNames.CreatorApiUrl, FromConfiguration("Zoho:CreatorApiUrl", "https://creator.zoho.com/api/v2/winsolravel/")),
                new SettingDefinition(ZohoSettingNames.CreatorDebugApiUrl, FromConfiguration("Zoho:CreatorDebugApiUrl", "https://creator.zoho.com/api/v2/solravel/")),
                new SettingDefinition(ZohoSettingNames.WriterApiUrl, FromConfiguration("Zoho:WriterApiUrl", "https://www.zohoapis.com/writer/api/v1/")),
                new SettingDefinition(ZohoSettingNames.WorkDriveApiUrl, FromConfiguration("Zoho:WorkDriveApiUrl", "https://www.zohoapis.com/workdrive/api/v1/")),
                new SettingDefinition(ZohoSettingNames.WorkDriveFolderId, FromConfiguration("Zoho:WorkDriveFolderId", "")),
                new SettingDefinition(ZohoSettingNames.OAuthToken, FromConfiguration("Zoho:OAuthToken", ""))
            };
        }

        private string FromConfiguration(string key, string defaultValue)
        {
            var value = _appConfigurationAccessor?.Configuration?[key];
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }
}
