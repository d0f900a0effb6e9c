/*
 * Groups setting names by area in nested static classes, so callers write AppSettings.Area.Name.
 * Every value outside CSharp is a dotted string starting with App. and an area segment, with extra
 * segments for the external login provider and for the dashboard client and side. CSharp's values
 * are bare keys with no prefix. The setting store holds values under these strings, so changing
 * one leaves earlier stored values under the old name.
 */
namespace Peltafen.Compliance.Configuration
{
    /// <summary>
    /// Names of the settings that <see cref="AppSettingProvider"/> defines. CSharp holds the
    /// localization keys of their display texts.
    /// </summary>
    public static class AppSettings
    {
        /// <summary>
        /// The header and menu skin names have localization keys in CSharp.Appearance, but
        /// DefaultHomeRecordReturnMonth has none there.
        /// </summary>
        public static class Appearance
        {
            public const string HeaderBackgrounSkin = "App.Appearance.HeaderBackgroundSkin";
            public const string MenuBackgroundSkin = "App.Appearance.MenuBackgroundSkin";
            public const string DefaultHomeRecordReturnMonth = "App.Appearance.DefaultHomeRecordReturnMonth";
        }

        /// <summary>
        /// These values carry no App. prefix, so they must not be used where a setting name is
        /// expected.
        /// </summary>
        public static class CSharp
        {
            public static class Appearance
            {
                /// <summary>
                /// Each skin key has a paired Description key.
                /// </summary>
                public const string HeaderBackgrounSkin = "HeaderBackgroundSkin";
                public const string HeaderBackgrounSkinDescription = "HeaderBackgroundSkinDescription";
                public const string MenuBackgroundSkin = "MenuBackgroundSkin";
                public const string MenuBackgroundSkinDescription = "MenuBackgroundSkinDescription";
                /// <summary>
                /// ActivitiesAgeReview has no matching setting name in Appearance.
                /// </summary>
                public const string ActivitiesAgeReview = "ActivitiesAgeReview";
            }
        }

        public static class General
        {
            public const string WebSiteRootAddress = "App.General.WebSiteRootAddress";
        }

        public static class TenantManagement
        {
            public const string UseHostDefaultTenantTheme = "App.TenantManagement.UseHostDefaultTenantTheme";
        }

        /// <summary>
        /// AllowOneConcurrentLoginPerUser here is a different setting from
        /// SecuritySettings.AllowOneConcurrentSessionPerUser, so reading one never yields the
        /// other.
        /// </summary>
        public static class UserManagement
        {
            public const string AllowSelfRegistration = "App.UserManagement.AllowSelfRegistration";
            public const string IsNewRegisteredUserActiveByDefault = "App.UserManagement.IsNewRegisteredUserActiveByDefault";
            public const string UseCaptchaOnRegistration = "App.UserManagement.UseCaptchaOnRegistration";
            public const string UseCaptchaOnLogin = "App.UserManagement.UseCaptchaOnLogin";
            public const string SmsVerificationEnabled = "App.UserManagement.SmsVerificationEnabled";
            /// <summary>
            /// This is a separate name from HttpCookieConsent.IsEnabled, and each one is read under
            /// its own name.
            /// </summary>
            public const string IsCookieConsentEnabled = "App.UserManagement.IsCookieConsentEnabled";
            public const string IsQuickThemeSelectEnabled = "App.UserManagement.IsQuickThemeSelectEnabled";
            public const string AllowOneConcurrentLoginPerUser = "App.UserManagement.AllowOneConcurrentLoginPerUser";
        }

        public static class HostManagement
        {
            public const string BillingLegalName = "App.HostManagement.BillingLegalName";
            public const string BillingAddress = "App.HostManagement.BillingAddress";
        }

        public static class Email
        {
            public const string UseHostDefaultEmailSettings = "App.Email.UseHostDefaultEmailSettings";
        }

        /// <summary>
        /// Each value puts the provider as a segment after ExternalLoginSetting, for example
        /// App.ExternalLoginSetting.OpenId.ClientId. The Microsoft constants have no underscore in
        /// their names, but their values follow the same pattern.
        /// </summary>
        public static class ExternalLoginSetting
        {
            /// <summary>
            /// These constants only name the settings, and the key and secret values themselves
            /// live in the setting store.
            /// </summary>
            public const string Twitter_ConsumerKey = "App.ExternalLoginSetting.Twitter.ConsumerKey";
            public const string Twitter_ConsumerSecret = "App.ExternalLoginSetting.Twitter.ConsumerSecret";
            public const string Facebook_AppId = "App.ExternalLoginSetting.Facebook.AppId";
            public const string Facebook_AppSecret = "App.ExternalLoginSetting.Facebook.AppSecret";
            public const string Google_ClientId = "App.ExternalLoginSetting.Google.ClientId";
            public const string Google_ClientSecret = "App.ExternalLoginSetting.Google.ClientSecret";
            public const string MicrosoftConsumerKey = "App.ExternalLoginSetting.Microsoft.ConsumerKey";
            public const string MicrosoftConsumerSecret = "App.ExternalLoginSetting.Microsoft.ConsumerSecret";
            public const string OpenId_Authority = "App.ExternalLoginSetting.OpenId.Authority";
            public const string OpenId_ClientId = "App.ExternalLoginSetting.OpenId.ClientId";
            public const string OpenId_ClientSecret = "App.ExternalLoginSetting.OpenId.ClientSecret";
            public const string WsFederation_MetaDataAddress = "App.ExternalLoginSetting.WsFederation.MetaDataAddress";
            public const string WsFederation_Authority = "App.ExternalLoginSetting.WsFederation.Authority";
            public const string WsFederation_ClientId = "App.ExternalLoginSetting.WsFederation.ClientId";
            public const string WsFederation_Tenant = "App.ExternalLoginSetting.WsFederation.Tenant";
        }

        /// <summary>
        /// Host, port, domain, user name and password each have their own name, and all of them sit
        /// beside the module switch.
        /// </summary>
        public static class Ldap
        {
            public const string IsModuleEnabled = "App.Ldap.IsModuleEnabled";
            public const string ServerHost = "App.Ldap.ServerHost";
            public const string ServerPort = "App.Ldap.ServerPort";
            public const string DomainName = "App.Ldap.DomainName";
            public const string UserName = "App.Ldap.UserName";
            public const string Password = "App.Ldap.Password";
        }

        public static class DocuWare
        {
            public const string IsEnabled = "App.DocuWare.IsEnabled";
        }

        /// <summary>
        /// There are eight names for consent: the switch, the header and message texts, the
        /// lifetime, the info box flag, the button text, and the link with its title.
        /// </summary>
        public static class HttpCookieConsent
        {
            public const string IsEnabled = "App.HttpCookieConsent.IsEnabled";
            public const string MessageHeader = "App.HttpCookieConsent.MessageHeader";
            public const string Message = "App.HttpCookieConsent.Message";
            public const string Lifetime = "App.HttpCookieConsent.Lifetime";
            public const string ShowConsentInfoBox = "App.HttpCookieConsent.ShowConsentInfoBox";
            public const string InformationLinkTitle = "App.HttpCookieConsent.InformationLinkTitle";
            public const string ConsentButtonText = "App.HttpCookieConsent.ConsentButtonText";
            public const string InformationLink = "App.HttpCookieConsent.InformationLink";
        }

        public static class SecuritySettings
        {
            public const string AllowOneConcurrentSessionPerUser = "App.SecuritySettings.AllowOneConcurrentSessionPerUser";
        }

        /// <summary>
        /// SiteKey and SiteV3Key are separate names, so each is configured on its own.
        /// </summary>
        public static class GoogleReCaptcha
        {
            public const string SecretKey = "App.GoogleReCaptcha.SecretKey";
            public const string SiteKey = "App.GoogleReCaptcha.SiteKey";
            public const string SiteV3Key = "App.GoogleReCaptcha.SiteV3Key";
        }

        public static class PayPalExtern
        {
            public const string Email = "App.PayPalExtern.Email";
            public const string Sandbox = "App.PayPalExtern.Sandbox";
            /// <summary>
            /// The constant is named ClientID, but the stored name ends in ClientId.
            /// </summary>
            public const string ClientID = "App.PayPalExtern.ClientId";
            public const string Secret = "App.PayPalExtern.Secret";
        }

        public static class StripeExtern
        {
            public const string PublishableKey = "App.StripeExtern.PublishableKey";
            public const string SecretKey = "App.StripeExtern.SecretKey";
        }

        /// <summary>
        /// Its value lies under App.DashboardCustomization, the same prefix as the layout names in
        /// DashboardCustomization, even though it is declared in a separate class.
        /// </summary>
        public static class DashboardCustomizationSettings
        {
            public const string IsEnabled = "App.DashboardCustomization.IsEnabled";
        }

        /// <summary>
        /// Each client has one Configuration name plus Host and Tenant variants that add a side
        /// segment, for example App.DashboardCustomization.Angular.Tenant.Configuration.
        /// </summary>
        public static class DashboardCustomization
        {
            /// <summary>
            /// The class is named MVC, but the value segment is Mvc.
            /// </summary>
            public static class MVC
            {
                public const string Configuration = "App.DashboardCustomization.Mvc.Configuration";

                public static class Host
                {
                    public const string Configuration = "App.DashboardCustomization.Mvc.Host.Configuration";
                }

                public static class Tenant
                {
                    public const string Configuration = "App.DashboardCustomization.Mvc.Tenant.Configuration";
                }
            }

            public static class Angular
            {
                public const string Configuration = "App.DashboardCustomization.Angular.Configuration";

                public static class Host
                {
                    public const string Configuration = "App.DashboardCustomization.Angular.Host.Configuration";
                }

                public static class Tenant
                {
                    public const string Configuration = "App.DashboardCustomization.Angular.Tenant.Configuration";
                }
            }
        }
    }
}
