using Abp;

namespace Peltafen.Compliance
{
    /// <summary>
    /// Base of the application's services; localizes from the application's source.
    /// </summary>
    public abstract class ComplianceServiceBase : AbpServiceBase
    {
        protected ComplianceServiceBase()
        {
            LocalizationSourceName = ComplianceConsts.LocalizationSourceName;
        }
    }
}
