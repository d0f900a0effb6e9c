/*
 * Registers the Compliance permission tree with ABP. It holds a root permission, a Dashboard
 * branch with two board pages, and a Common branch. The Common branch holds Client (create, edit,
 * change state, delete) and CommonAppData (create, edit). Every node is first looked up by name in
 * the definition context and is created only when missing, so a name that is already defined is
 * reused rather than defined again. Display names are localization keys resolved through the L
 * helper.
 */
using Abp.Authorization;
using Abp.Configuration.Startup;
using Abp.Localization;
using Abp.MultiTenancy;

namespace Peltafen.Compliance.Authorization
{
    public class AppAuthorizationProvider : AuthorizationProvider
    {

        public override void SetPermissions(IPermissionDefinitionContext context)
        {
            //####################### Compliance

            var comp = context.GetPermissionOrNull(AppPermissions.Pages_Compliance) ?? context.CreatePermission(AppPermissions.Pages_Compliance);

            #region Dashboard

            // When Dashboard already exists, the existing node is kept where it is and the board
            // permissions are attached to it, which is not necessarily under the root.
            var dashboard = context.GetPermissionOrNull(AppPermissions.Pages_Compliance_Dashboard) ?? comp.CreateChildPermission(AppPermissions.Pages_Compliance_Dashboard, L("Dashboard"));

            #region Tablero Estadístico

            // The result is discarded because nothing is nested under this leaf; only the
            // lookup-or-create side effect matters.
            _ = context.GetPermissionOrNull(AppPermissions.Pages_Compliance_Dashboard_Tablero) ?? dashboard.CreateChildPermission(
                AppPermissions.Pages_Compliance_Dashboard_Tablero, L("Tablero"));

            #endregion


            #region Tablero Privado

            _ = context.GetPermissionOrNull(AppPermissions.Pages_Compliance_Dashboard_TableroPrivado) ?? dashboard.CreateChildPermission(
                AppPermissions.Pages_Compliance_Dashboard_TableroPrivado, L("Tablero.Privado"));

            #endregion


            #endregion


            #region Common

            var common = context.GetPermissionOrNull(AppPermissions.Pages_Compliance_Commons) ?? comp.CreateChildPermission(AppPermissions.Pages_Compliance_Commons, L("Common"));


            #region Clients

            var clientePermiso = context.GetPermissionOrNull(AppPermissions.Pages_Compliance_Commons_Client) ?? common.CreateChildPermission(
                AppPermissions.Pages_Compliance_Commons_Client, L("Client"));

            // The Create and Edit keys are the same ones used under CommonAppData, so those
            // children share their localized text.
            _ = context.GetPermissionOrNull(AppPermissions.Pages_Compliance_Commons_Client_Create) ?? clientePermiso.CreateChildPermission(
                AppPermissions.Pages_Compliance_Commons_Client_Create, L("Create"));

            _ = context.GetPermissionOrNull(AppPermissions.Pages_Compliance_Commons_Client_Edit) ?? clientePermiso.CreateChildPermission(
                AppPermissions.Pages_Compliance_Commons_Client_Edit, L("Edit"));

            _ = context.GetPermissionOrNull(AppPermissions.Pages_Compliance_Commons_Client_ChangeState) ?? clientePermiso.CreateChildPermission(
                AppPermissions.Pages_Compliance_Commons_Client_ChangeState, L("ChangeState"));

            _ = context.GetPermissionOrNull(AppPermissions.Pages_Compliance_Commons_Client_Delete) ?? clientePermiso.CreateChildPermission(
                AppPermissions.Pages_Compliance_Commons_Client_Delete, L("Delete"));

            #endregion


            #region CommonAppData

            var commonAppData = context.GetPermissionOrNull(AppPermissions.Pages_Compliance_Commons_CommonAppData) ?? common.CreateChildPermission(
                AppPermissions.Pages_Compliance_Commons_CommonAppData, L("commonAppData"));

            _ = context.GetPermissionOrNull(AppPermissions.Pages_Compliance_Commons_CommonAppData_Create) ?? commonAppData.CreateChildPermission(
                AppPermissions.Pages_Compliance_Commons_CommonAppData_Create, L("Create"));

            _ = context.GetPermissionOrNull(AppPermissions.Pages_Compliance_Commons_CommonAppData_Edit) ?? commonAppData.CreateChildPermission(
                AppPermissions.Pages_Compliance_Commons_CommonAppData_Edit, L("Edit"));

            #endregion


            #endregion
        }

        /// <summary>
        /// Wraps a key in a LocalizableString bound to the Compliance source, and the text is
        /// resolved later; for example, "Tablero.Privado" is looked up as that exact key.
        /// </summary>
        private static ILocalizableString L(string name)
        {
            return new LocalizableString(name, ComplianceConsts.LocalizationSourceName);
        }
    }
}
