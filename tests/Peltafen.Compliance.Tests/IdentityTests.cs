/*
 * Checks the identity wiring: which user manager, sign-in manager, stamp validator, claims factory
 * and permission checker the container resolves, how IdentityOptions are set, and that the
 * published password rules match those options. Two tests go further, driving the cookie security
 * stamp validator through built contexts and the Google authenticator provider with a live TOTP
 * code. CreateUserAsync saves one user through UserManager, optionally with an authenticator key.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using Abp.Authorization;
using Abp.IdentityFramework;
using Abp.Runtime.Security;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Options;
using OtpNet;
using Peltafen.Compliance.Authentication.TwoFactor.Google;
using Peltafen.Compliance.Authorization;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Identity;
using Peltafen.Compliance.Security;
using Xunit;

namespace Peltafen.Compliance.Tests
{
    public class IdentityTests : ComplianceTestBase
    {
        private async Task<User> CreateUserAsync(string key = null)
        {
            User user = null;
            await WithUnitOfWorkAsync(async () =>
            {
                // Two-factor is enabled exactly when a key is given. CheckErrors turns a failed
                // create into an exception.
                user = new User { UserName = "ana", Name = "Ana", Surname = "Paz", EmailAddress = "ana@host.test", GoogleAuthenticatorKey = key, IsTwoFactorEnabled = key != null };
                (await Resolve<UserManager>().CreateAsync(user)).CheckErrors(null);
            });
            return user;
        }

        [Fact]
        public async Task Registered_identity_services_are_the_applications()
        {
            Assert.IsType<UserManager>(Resolve<UserManager<User>>());
            Assert.IsType<SignInManager>(Resolve<SignInManager<User>>());
            Assert.IsType<Identity.SecurityStampValidator>(Resolve<ISecurityStampValidator>());
            Assert.IsType<UserClaimsPrincipalFactory>(Resolve<IUserClaimsPrincipalFactory<User>>());
            Assert.IsType<PermissionChecker>(Resolve<IPermissionChecker>());
            Assert.NotNull(Resolve<LogInManager>());

            var options = Resolve<IOptions<IdentityOptions>>().Value;
            Assert.True(options.User.RequireUniqueEmail);
            // Before any external scheme lookup, the expected user name claim type is
            // AppConsts.UserIdentifier.
            Assert.Equal(AppConsts.UserIdentifier, options.ClaimsIdentity.UserNameClaimType);

            // The complexity rules given out are the ones the user manager validates with.
            var rules = await Resolve<IPasswordComplexitySettingStore>().GetSettingsAsync();
            var password = options.Password;
            Assert.Equal((password.RequireDigit, password.RequireLowercase, password.RequireNonAlphanumeric, password.RequireUppercase, password.RequiredLength),
                (rules.RequireDigit, rules.RequireLowercase, rules.RequireNonAlphanumeric, rules.RequireUppercase, rules.RequiredLength));
        }

        [Fact]
        public async Task External_schemes_switch_the_user_name_claim_type()
        {
            // Fetching the external schemes is expected to change IdentityOptions, so the claim
            // type read afterwards is ReplacedClaimTypes.UserName.
            var schemes = await Resolve<SignInManager>().GetExternalAuthenticationSchemesAsync();

            Assert.NotNull(schemes);
            Assert.Equal(ReplacedClaimTypes.UserName, Resolve<IOptions<IdentityOptions>>().Value.ClaimsIdentity.UserNameClaimType);
        }

        [Fact]
        public async Task Security_stamp_validator_rebuilds_the_principal_and_rejects_a_changed_stamp()
        {
            var user = await CreateUserAsync();
            // The accessor is given the same context that the cookie validation contexts carry.
            var httpContext = new DefaultHttpContext { RequestServices = Resolve<IServiceProvider>() };
            Resolve<IHttpContextAccessor>().HttpContext = httpContext;
            var scheme = new AuthenticationScheme(IdentityConstants.ApplicationScheme, null, typeof(CookieAuthenticationHandler));

            // The issued argument sets the ticket's IssuedUtc. Leaving it null makes the ASP.NET
            // Core validator treat a stamp check as due.
            CookieValidatePrincipalContext Context(ClaimsPrincipal principal, DateTimeOffset? issued = null) =>
                new CookieValidatePrincipalContext(httpContext, scheme, new CookieAuthenticationOptions(),
                    new AuthenticationTicket(principal, new AuthenticationProperties { IssuedUtc = issued }, scheme.Name));

            ClaimsPrincipal principal = null;
            await WithUnitOfWorkAsync(async () => principal = await Resolve<UserClaimsPrincipalFactory>().CreateAsync(user));
            // The cookie's user id claim is not the database id; the validator takes it from UserDbId.
            var identity = (ClaimsIdentity)principal.Identity;
            identity.RemoveClaim(identity.FindFirst(AbpClaimTypes.UserId));
            identity.AddClaim(new Claim(AbpClaimTypes.UserId, "external-id"));
            identity.AddClaim(new Claim("custom", "kept"));

            // Issued just now: no stamp check is due, so the rebuilt principal is what stays.
            var recent = Context(principal, DateTimeOffset.UtcNow);
            await Resolve<Identity.SecurityStampValidator>().ValidateAsync(recent);
            // The rebuilt principal carries the database id and the user name under the replaced
            // claim type, and it keeps the extra custom claim.
            Assert.Equal(user.Id.ToString(), recent.Principal.FindFirst(AbpClaimTypes.UserId).Value);
            Assert.Equal("ana", recent.Principal.FindFirst(ReplacedClaimTypes.UserName).Value);
            Assert.Equal("kept", recent.Principal.FindFirst("custom").Value);
            Assert.True(recent.Principal.Identity.IsAuthenticated);

            var valid = Context(principal);
            // With a matching stamp, the principal passes the check and keeps the database id.
            await Resolve<Identity.SecurityStampValidator>().ValidateAsync(valid);
            Assert.Equal(user.Id.ToString(), valid.Principal.FindFirst(AbpClaimTypes.UserId).Value);

            await WithUnitOfWorkAsync(async () =>
            {
                var userManager = Resolve<UserManager>();
                // Changing the stored stamp makes the earlier principal stale, so the validator
                // clears it.
                await userManager.UpdateSecurityStampAsync(await userManager.GetUserByIdAsync(user.Id));
            });
            var stale = Context(principal);
            await Resolve<Identity.SecurityStampValidator>().ValidateAsync(stale);
            Assert.Null(stale.Principal);
        }

        [Fact]
        public async Task Google_authenticator_validates_the_current_code_of_the_users_key()
        {
            var user = await CreateUserAsync("ana-secret-key");
            var provider = Resolve<GoogleAuthenticatorProvider>();
            var userManager = Resolve<UserManager>();

            // GenerateAsync is expected to return the key itself, as unpadded Base32 of its UTF-8
            // bytes, rather than a one-time code.
            Assert.Equal(Base32Encoding.ToString(Encoding.UTF8.GetBytes("ana-secret-key")).TrimEnd('='), await provider.GenerateAsync("login", userManager, user));
            Assert.True(await provider.CanGenerateTwoFactorTokenAsync(userManager, user));

            // OtpNet computes the current code from the same key bytes. A different fixed code
            // must then fail: 000000, or 111111 when the current code happens to be 000000.
            var code = new Totp(Encoding.UTF8.GetBytes("ana-secret-key")).ComputeTotp();
            Assert.True(await provider.ValidateAsync("login", code, userManager, user));
            Assert.False(await provider.ValidateAsync("login", code == "000000" ? "111111" : "000000", userManager, user));
            // Verifying by provider name through the user manager reaches the same provider.
            Assert.True(await userManager.VerifyTwoFactorTokenAsync(user, GoogleAuthenticatorProvider.Name, code));

            // Clearing the key in memory alone, without saving, makes CanGenerate return false.
            user.GoogleAuthenticatorKey = null;
            Assert.False(await provider.CanGenerateTwoFactorTokenAsync(userManager, user));
        }
    }
}
