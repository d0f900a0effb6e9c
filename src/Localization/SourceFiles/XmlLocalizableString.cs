using System.Globalization;
using Abp.Localization;

namespace Peltafen.Compliance.Localization.SourceFiles
{
    /// <summary>
    /// Looks texts up in the XML dictionaries of this folder.
    /// </summary>
    public static class XmlLocalizableString
    {
        /// <summary>
        /// Returns the text of name in the current UI culture, falling back to the default
        /// dictionary when that culture has no entry.
        /// </summary>
        public static string CreateForCurrentCulture(string name)
        {
            return LocalizationHelper.GetString(ComplianceConsts.LocalizationSourceName, name, CultureInfo.CurrentUICulture);
        }
    }
}
