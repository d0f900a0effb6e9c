/*
 * GetCultureInfoByChecking returns the cached culture for a name and throws
 * CultureNotFoundException for unknown names. IsRtl reads the text direction of the current UI
 * culture.
 */
using System.Globalization;

namespace Peltafen.Compliance.Localization
{
    public static class CultureHelper
    {
        public static bool UsingLunarCalendar = true;

        public static CultureInfo GetCultureInfoByChecking(string name)
        {
            return CultureInfo.GetCultureInfo(name);
        }

        public static bool IsRtl => CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft;
    }
}
