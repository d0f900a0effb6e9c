using System;
using Abp.Organizations;
using Peltafen.Compliance.Authorization.Roles;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Documents;
using Peltafen.Compliance.MultiTenancy;

namespace Peltafen.Compliance.EntityHistory
{
    public static class EntityHistoryHelper
    {
        /// <summary>
        /// Entity types whose change history the client may show.
        /// </summary>
        public static readonly Type[] TrackedTypes =
        {
            typeof(User),
            typeof(Role),
            typeof(Tenant),
            typeof(OrganizationUnit),
            typeof(DocumentDefinition),
            typeof(Document)
        };
    }
}
