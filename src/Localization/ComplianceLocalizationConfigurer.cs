/*
 * Adds one localization source named ComplianceConsts.LocalizationSourceName. Its dictionaries
 * come from XML files embedded in this assembly under the
 * Peltafen.Compliance.Localization.SourceFiles resource namespace.
 */
using System.Reflection;
using Abp.Configuration.Startup;
using Abp.IO.Extensions;
using Abp.Localization.Dictionaries;
using Abp.Localization.Dictionaries.Xml;
using Abp.Zero.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Path = System.IO.Path;

namespace Peltafen.Compliance.Localization
{
    public static class ComplianceLocalizationConfigurer
    {
        public static void Configure(ILocalizationConfiguration localizationConfiguration)
        {
            localizationConfiguration.Sources.Add(
                new DictionaryBasedLocalizationSource(ComplianceConsts.LocalizationSourceName,
                    new XmlEmbeddedFileLocalizationDictionaryProvider(
                        Assembly.GetExecutingAssembly(),
                        "Peltafen.Compliance.Localization.SourceFiles"
                    )
                )
            );
        }
    }
}
