using Abp.Domain.Services;
using Peltafen.Compliance.Authorization.Users;

namespace Peltafen.Compliance
{
    /// <summary>
    /// Base of the domain services; localizes from the application's source and has the user manager.
    /// </summary>
    public abstract class ComplianceDomainServiceBase : DomainService
    {
        public UserManager UserManager { get; set; }

        protected ComplianceDomainServiceBase()
        {
            LocalizationSourceName = ComplianceConsts.LocalizationSourceName;
        }
    }
}
