using System.Collections.Generic;
using Abp.Localization;
using Peltafen.Compliance.DashboardCustomization;

namespace Peltafen.Compliance.Configuration
{
    public partial class AppSettingProvider
    {
        private static ILocalizableString L(string name)
        {
            return new LocalizableString(name, ComplianceConsts.LocalizationSourceName);
        }

        /// <summary>
        /// No widget is defined for the MVC client, so its default layout holds no dashboard.
        /// </summary>
        private List<Dashboard> GetDefaultMvcDashboardViews()
        {
            return new List<Dashboard>();
        }

        /// <summary>
        /// No widget is defined for the Angular client, so its default layout holds no dashboard.
        /// </summary>
        private List<Dashboard> GetDefaultAngularDashboardViews()
        {
            return new List<Dashboard>();
        }
    }
}
