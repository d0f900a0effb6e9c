/*
 * Implements the framework's multi-tenancy configuration. Multi-tenancy is on by default, the
 * resolver list starts empty, and the tenant id is read under the key "Abp.TenantId".
 */
using Abp.Collections;
using Abp.Configuration.Startup;
using Abp.MultiTenancy;

namespace Peltafen.Compliance.MultiTenancy
{
    /// <summary>
    /// The application's multi-tenancy configuration: multi-tenancy is on.
    /// </summary>
    public class CustomMultiTenancyConfig : IMultiTenancyConfig
    {
        public bool IsEnabled { get; set; } = true;

        public bool IgnoreFeatureCheckForHostUsers { get; set; }

        public ITypeList<ITenantResolveContributor> Resolvers { get; } = new TypeList<ITenantResolveContributor>();

        public string TenantIdResolveKey { get; set; } = "Abp.TenantId";
    }
}
