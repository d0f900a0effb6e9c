using Abp.Application.Features;
using Abp.Authorization;
using Peltafen.Compliance.Editions;
using Peltafen.Compliance.MultiTenancy;

namespace Peltafen.Compliance.Chat
{
    public class ChatFeatureChecker : ComplianceDomainServiceBase, IChatFeatureChecker
    {
        public ChatFeatureChecker(IFeatureChecker featureChecker)
        {

        }

        /// <summary>
        /// Same tenant is always allowed. A host user (null tenant) may reach only host users. A
        /// tenant user may not reach the host. Example: 3 to 3 passes, 3 to 5 passes, null to null
        /// passes, 3 to null throws, null to 5 throws.
        /// </summary>
        public void CheckChatFeatures(int? sourceTenantId, int? targetTenantId)
        {
            // When both ids are null, HasValue is false, so the host branch below decides.
            if (sourceTenantId.HasValue && sourceTenantId.Value == targetTenantId)
            {
                //Within same tenant, everything is allowed!
                return;
            }

            //Host users can only send messages to the host users
            if (sourceTenantId == null)
            {
                if (targetTenantId != null)
                {
                    throw new AbpAuthorizationException("Host users can chat with host users only!");
                }

                return;
            }

            //Now, we are sure that source user is a tenant user

            //Tenant users can not send messages to the host users
            if (targetTenantId == null)
            {
                throw new AbpAuthorizationException("Tenant users can not chat with the host users!");
            }
        }
    }
}
