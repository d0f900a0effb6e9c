/*
 * Name of the localization source that both service bases set.
 */
namespace Peltafen.Compliance
{
    public class ComplianceConsts
    {
        public const string LocalizationSourceName = "Compliance";
    }
}
