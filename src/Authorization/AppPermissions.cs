/*
 * Permission names are dotted paths, and each one except Pages.Compliance extends a name listed
 * here by one segment, so Dashboard and Commons hang off the root and Client and CommonAppData sit
 * under Commons. Grants are stored by these strings, so changing a value leaves existing grants
 * under the old name.
 */
namespace Peltafen.Compliance.Authorization
{
    /// <summary>
    /// Names of the permissions AppAuthorizationProvider defines.
    /// </summary>
    public static class AppPermissions
    {
        public const string Pages_Compliance = "Pages.Compliance";

        public const string Pages_Compliance_Dashboard = "Pages.Compliance.Dashboard";
        public const string Pages_Compliance_Dashboard_Tablero = "Pages.Compliance.Dashboard.Tablero";
        public const string Pages_Compliance_Dashboard_TableroPrivado = "Pages.Compliance.Dashboard.TableroPrivado";

        public const string Pages_Compliance_Commons = "Pages.Compliance.Commons";

        /// <summary>
        /// Create, edit, change-state and delete each have their own name under Client, so they can
        /// be granted separately.
        /// </summary>
        public const string Pages_Compliance_Commons_Client = "Pages.Compliance.Commons.Client";
        public const string Pages_Compliance_Commons_Client_Create = "Pages.Compliance.Commons.Client.Create";
        public const string Pages_Compliance_Commons_Client_Edit = "Pages.Compliance.Commons.Client.Edit";
        public const string Pages_Compliance_Commons_Client_ChangeState = "Pages.Compliance.Commons.Client.ChangeState";
        public const string Pages_Compliance_Commons_Client_Delete = "Pages.Compliance.Commons.Client.Delete";

        /// <summary>
        /// CommonAppData has create and edit names but no change-state or delete name.
        /// </summary>
        public const string Pages_Compliance_Commons_CommonAppData = "Pages.Compliance.Commons.CommonAppData";
        public const string Pages_Compliance_Commons_CommonAppData_Create = "Pages.Compliance.Commons.CommonAppData.Create";
        public const string Pages_Compliance_Commons_CommonAppData_Edit = "Pages.Compliance.Commons.CommonAppData.Edit";
    }
}
