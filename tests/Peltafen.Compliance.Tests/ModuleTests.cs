/*
 * Checks in one test what the application module registers at startup: the permission tree under
 * the compliance pages, two features, setting definitions with a default and their client
 * visibility, the tenant admin static role, and which multi-tenancy configuration the container
 * hands out. Everything is resolved from the test base's container, so the test reacts to changes
 * in the module's definitions rather than to stored data.
 */
using Abp.Application.Features;
using Abp.Authorization;
using Abp.Configuration;
using Abp.Configuration.Startup;
using Abp.Dependency;
using Abp.Zero.Configuration;
using Peltafen.Compliance.Authorization;
using Peltafen.Compliance.Authorization.Roles;
using Peltafen.Compliance.Configuration;
using Peltafen.Compliance.Features;
using Peltafen.Compliance.MultiTenancy;
using Xunit;

namespace Peltafen.Compliance.Tests
{
    public class ModuleTests : ComplianceTestBase
    {
        [Fact]
        public void Module_defines_permissions_features_settings_and_static_roles()
        {
            var permissions = Resolve<IPermissionManager>();
            // The client permission must sit two levels under the compliance root and have exactly
            // four children, so adding or removing a child permission breaks this assertion.
            var client = permissions.GetPermission(AppPermissions.Pages_Compliance_Commons_Client);
            Assert.Equal(AppPermissions.Pages_Compliance_Commons, client.Parent.Name);
            Assert.Equal(AppPermissions.Pages_Compliance, client.Parent.Parent.Name);
            Assert.Equal(4, client.Children.Count);
            Assert.Equal(2, permissions.GetPermission(AppPermissions.Pages_Compliance_Dashboard).Children.Count);
            Assert.Equal(2, permissions.GetPermission(AppPermissions.Pages_Compliance_Commons_CommonAppData).Children.Count);

            var features = Resolve<IFeatureManager>();
            Assert.NotNull(features.Get(AppFeatures.MaxUserCount));
            Assert.NotNull(features.Get(AppFeatures.ChatFeature));

            var settings = Resolve<ISettingDefinitionManager>();
            Assert.Equal("10", settings.GetSettingDefinition(AppSettings.Appearance.DefaultHomeRecordReturnMonth).DefaultValue);
            // Visibility providers are checked against a child scope of their own, which is
            // disposed when the check ends.
            using (var scope = LocalIocManager.CreateScope())
            {
                // No setting whose name ends in Secret or Password may be visible to the client;
                // each provider's async check is waited on through Result inside the predicate.
                Assert.DoesNotContain(settings.GetAllSettingDefinitions(), s => (s.Name.EndsWith("Secret") || s.Name.EndsWith("Password")) && s.ClientVisibilityProvider.CheckVisible(scope).Result);
            }

            var staticRoles = Resolve<IAbpStartupConfiguration>().Modules.Zero().RoleManagement.StaticRoles;
            Assert.Contains(staticRoles, r => r.RoleName == StaticRoleNames.Tenants.Admin && r.Side == Abp.MultiTenancy.MultiTenancySides.Tenant);

            // The container must hand out the custom config type, not the framework's default one.
            Assert.IsType<CustomMultiTenancyConfig>(Resolve<IMultiTenancyConfig>());
        }
    }
}
