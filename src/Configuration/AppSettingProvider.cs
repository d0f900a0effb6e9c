/*
 * Registers the application's ABP setting definitions with their defaults: appearance colours,
 * user-management and security switches, external-login and LDAP credentials, cookie-consent
 * texts, reCAPTCHA keys, payment keys and dashboard layouts. ABP's setting manager reads these
 * definitions to learn each setting's name, default, allowed scopes, client visibility and whether
 * it is stored encrypted. A value saved at an allowed narrower scope, such as a tenant or user,
 * overrides the default. Every default is a string, so flags are "true" or "false", and numbers
 * such as the 180 cookie lifetime or the 10 home-record months are text that readers must parse.
 */
using System.Collections.Generic;
using Abp.Configuration;
using Abp.Localization;
using Newtonsoft.Json;
using Peltafen.Compliance.DashboardCustomization;
using Peltafen.Compliance.Timing;
using Peltafen.Compliance.Localization;


namespace Peltafen.Compliance.Configuration
{
    /// <summary>
    /// Defines settings for the application.
    /// See <see cref="AppSettings"/> for setting names.
    /// </summary>
    public partial class AppSettingProvider : SettingProvider
    {
        /// <summary>
        /// Builds a new array on each call. Each of the three MVC and three Angular dashboard
        /// entries serializes the result of GetDefaultMvcDashboardViews or
        /// GetDefaultAngularDashboardViews to JSON with Newtonsoft, and that JSON text becomes the
        /// stored default layout for the plain, host and tenant variants.
        /// </summary>
        public override IEnumerable<SettingDefinition> GetSettingDefinitions(SettingDefinitionProviderContext context)
        {
            // Entries without scopes take SettingDefinition's default scope. Theme is user-scoped
            // with the default Teal, so each user can keep their own. The cookie-consent flag,
            // reCAPTCHA site keys, PayPal email and dashboard settings are application-only, while
            // the later external-login entries and the other PayPal and Stripe entries also accept
            // a tenant value. isEncrypted covers the OpenId client secret, the PayPal client id
            // and secret, and both Stripe keys. isVisibleToClients: true sends values such as the
            // reCAPTCHA site keys, the self-registration flag and the Google client id to the
            // browser.
            return new[]
            {
                new SettingDefinition(
                    AppSettings.Appearance.HeaderBackgrounSkin,
                    "#184C81",
                    displayName: L(AppSettings.CSharp.Appearance.HeaderBackgrounSkin),
                    description: L
                        (AppSettings.CSharp.Appearance.HeaderBackgrounSkinDescription)),
                new SettingDefinition(
                    AppSettings.Appearance.MenuBackgroundSkin,
                    "#0c71c3",
                    displayName: L(AppSettings.CSharp.Appearance.MenuBackgroundSkin),
                    description: L
                        (AppSettings.CSharp.Appearance.MenuBackgroundSkinDescription)),

                new SettingDefinition(AppSettings.Appearance.DefaultHomeRecordReturnMonth, "10", displayName: L(AppSettings.CSharp.Appearance.ActivitiesAgeReview)),
                new SettingDefinition(AppSettings.General.WebSiteRootAddress, "https://localhost:44301/", isVisibleToClients: true),
                new SettingDefinition(AppSettings.UserManagement.AllowSelfRegistration, "true", isVisibleToClients: true),
                new SettingDefinition(AppSettings.UserManagement.IsNewRegisteredUserActiveByDefault, "false"),
                new SettingDefinition(
                        AppSettings.UserManagement.UseCaptchaOnRegistration,
                         "true"),
                new SettingDefinition(AppSettings.UserManagement.UseCaptchaOnLogin, "false"),
                new SettingDefinition(AppSettings.UserManagement.SmsVerificationEnabled,"false", isVisibleToClients: true),
                new SettingDefinition(AppSettings.UserManagement.IsCookieConsentEnabled,"false"),
                new SettingDefinition(AppSettings.UserManagement.IsQuickThemeSelectEnabled,"false"),
                new SettingDefinition(AppSettings.UserManagement.AllowOneConcurrentLoginPerUser, "false"),

                new SettingDefinition(AppSettings.HostManagement.BillingLegalName, "Example Company"),
                new SettingDefinition(AppSettings.HostManagement.BillingAddress, "Example Street 100, Example City"),

                new SettingDefinition(AppSettings.Email.UseHostDefaultEmailSettings, "false"),
                new SettingDefinition(AppSettings.TenantManagement.UseHostDefaultTenantTheme, "false"),

                // External Login Settings
                new SettingDefinition(AppSettings.ExternalLoginSetting.Twitter_ConsumerKey,""),
                new SettingDefinition(AppSettings.ExternalLoginSetting.Twitter_ConsumerSecret,"") ,
                new SettingDefinition(AppSettings.ExternalLoginSetting.Facebook_AppId,""),
                new SettingDefinition(AppSettings.ExternalLoginSetting.Facebook_AppSecret,"") ,
                new SettingDefinition(AppSettings.ExternalLoginSetting.Google_ClientId,""),
                new SettingDefinition(AppSettings.ExternalLoginSetting.Google_ClientSecret,"") ,
                new SettingDefinition(AppSettings.ExternalLoginSetting.MicrosoftConsumerKey,""),
                new SettingDefinition(AppSettings.ExternalLoginSetting.MicrosoftConsumerSecret,"") ,

                //LDAP Settings
                new SettingDefinition(AppSettings.Ldap.IsModuleEnabled, "false"),
                new SettingDefinition(AppSettings.Ldap.ServerHost,""),
                new SettingDefinition(AppSettings.Ldap.ServerPort,""),
                new SettingDefinition(AppSettings.Ldap.DomainName,""),
                new SettingDefinition(AppSettings.Ldap.UserName,""),
                new SettingDefinition(AppSettings.Ldap.Password,""),

                new SettingDefinition(AppSettings.DocuWare.IsEnabled,"false"),            

                //External Log In Settings
                new SettingDefinition(AppSettings.ExternalLoginSetting.Twitter_ConsumerKey, "",scopes: SettingScopes.Application | SettingScopes.Tenant, isVisibleToClients: false),
                new SettingDefinition(AppSettings.ExternalLoginSetting.Twitter_ConsumerSecret, "",scopes: SettingScopes.Application | SettingScopes.Tenant, isVisibleToClients: false),
                new SettingDefinition(AppSettings.ExternalLoginSetting.Facebook_AppId, "",scopes: SettingScopes.Application | SettingScopes.Tenant , isVisibleToClients: false),
                new SettingDefinition(AppSettings.ExternalLoginSetting.Facebook_AppSecret, "",scopes: SettingScopes.Application | SettingScopes.Tenant, isVisibleToClients: false),
                new SettingDefinition(AppSettings.ExternalLoginSetting.Google_ClientId, "",scopes: SettingScopes.Application  | SettingScopes.Tenant, isVisibleToClients: true),
                new SettingDefinition(AppSettings.ExternalLoginSetting.Google_ClientSecret, "",scopes: SettingScopes.Application | SettingScopes.Tenant , isVisibleToClients: false),
                new SettingDefinition(AppSettings.ExternalLoginSetting.MicrosoftConsumerKey, "" , scopes: SettingScopes.Application | SettingScopes.Tenant , isVisibleToClients: false),
                new SettingDefinition(AppSettings.ExternalLoginSetting.MicrosoftConsumerSecret, ""  ,  scopes: SettingScopes.Application | SettingScopes.Tenant , isVisibleToClients: false),
                new SettingDefinition(AppSettings.ExternalLoginSetting.OpenId_Authority, ""),
                new SettingDefinition(AppSettings.ExternalLoginSetting.OpenId_ClientId, ""),
                new SettingDefinition(AppSettings.ExternalLoginSetting.OpenId_ClientSecret, "", isEncrypted :true),
                new SettingDefinition(AppSettings.ExternalLoginSetting.WsFederation_MetaDataAddress, ""),
                new SettingDefinition(AppSettings.ExternalLoginSetting.WsFederation_Authority, ""),
                new SettingDefinition(AppSettings.ExternalLoginSetting.WsFederation_ClientId, ""),
                new SettingDefinition(AppSettings.ExternalLoginSetting.WsFederation_Tenant, "common"),

                new SettingDefinition(AppSettings.HttpCookieConsent.IsEnabled,"false", scopes: SettingScopes.Application, isVisibleToClients: true),
                new SettingDefinition(AppSettings.HttpCookieConsent.MessageHeader,"Cookie Consent!"),
                new SettingDefinition(AppSettings.HttpCookieConsent.Message,"We use Cookies to improve your experience on our site. By continuing to use our website OR by click agree I consent to the use of cookies in accordance with our Cookie Policy. Also We have updated our privacy policy. Please read the updated Privacy policy" ),
                new SettingDefinition(AppSettings.HttpCookieConsent.Lifetime,"180" ),
                new SettingDefinition(AppSettings.HttpCookieConsent.ShowConsentInfoBox,"browserconsented"),
                new SettingDefinition(AppSettings.HttpCookieConsent.InformationLinkTitle,"Find out more about our Privacy Policy"),
                new SettingDefinition(AppSettings.HttpCookieConsent.ConsentButtonText,"I agree"),
                new SettingDefinition(AppSettings.HttpCookieConsent.InformationLink,"/welcome" ),

                 //Security settings
                new SettingDefinition(AppSettings.SecuritySettings.AllowOneConcurrentSessionPerUser,"false"),

                //Used for the captcha validation on the server side: 
                new SettingDefinition(AppSettings.GoogleReCaptcha.SecretKey,""),
                //Used for showing the captcha widget on the login/register pages: 
                new SettingDefinition(AppSettings.GoogleReCaptcha.SiteKey,"", scopes: SettingScopes.Application, isVisibleToClients: true),
                //Used for showing the captcha widget on the login/register pages: 
                new SettingDefinition(AppSettings.GoogleReCaptcha.SiteV3Key,"", scopes: SettingScopes.Application, isVisibleToClients: true),

                //Theme related
                new SettingDefinition("Theme", "Teal", scopes: SettingScopes.User),

                //External  Settings
                new SettingDefinition(AppSettings.PayPalExtern.Email,"", scopes: SettingScopes.Application ),
                new SettingDefinition(AppSettings.PayPalExtern.Sandbox,"", scopes: SettingScopes.Application | SettingScopes.Tenant),
                new SettingDefinition(AppSettings.PayPalExtern.ClientID,"", scopes: SettingScopes.Application | SettingScopes.Tenant, isEncrypted :true),
                new SettingDefinition(AppSettings.PayPalExtern.Secret,"", scopes: SettingScopes.Application | SettingScopes.Tenant, isEncrypted :true),
                
                new SettingDefinition(AppSettings.StripeExtern.PublishableKey,"" ,scopes: SettingScopes.Application | SettingScopes.Tenant, isEncrypted :true),
                new SettingDefinition(AppSettings.StripeExtern.SecretKey,"" ,scopes: SettingScopes.Application | SettingScopes.Tenant, isEncrypted :true),

                //Dsahboard settings
                new SettingDefinition(AppSettings.DashboardCustomizationSettings.IsEnabled,"true", scopes: SettingScopes.Application , isVisibleToClients: true),

                new SettingDefinition(AppSettings.DashboardCustomization.MVC.Configuration, JsonConvert.SerializeObject(GetDefaultMvcDashboardViews()), scopes: SettingScopes.Application   , isVisibleToClients: false),
                new SettingDefinition(AppSettings.DashboardCustomization.MVC.Host.Configuration, JsonConvert.SerializeObject(GetDefaultMvcDashboardViews()), scopes: SettingScopes.Application   , isVisibleToClients: false),
                new SettingDefinition(AppSettings.DashboardCustomization.MVC.Tenant.Configuration, JsonConvert.SerializeObject(GetDefaultMvcDashboardViews()), scopes: SettingScopes.Application   , isVisibleToClients: false),

                new SettingDefinition(AppSettings.DashboardCustomization.Angular.Configuration, JsonConvert.SerializeObject(GetDefaultAngularDashboardViews()), scopes: SettingScopes.Application   , isVisibleToClients: false),
                new SettingDefinition(AppSettings.DashboardCustomization.Angular.Host.Configuration, JsonConvert.SerializeObject(GetDefaultAngularDashboardViews()), scopes: SettingScopes.Application   , isVisibleToClients: false),
                new SettingDefinition(AppSettings.DashboardCustomization.Angular.Tenant.Configuration, JsonConvert.SerializeObject(GetDefaultAngularDashboardViews()), scopes: SettingScopes.Application   , isVisibleToClients: false),
          };
        }
    }
}
