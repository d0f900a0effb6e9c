/*
 * Plugs Google Authenticator into ASP.NET Core Identity's two-factor flow, delegating to
 * GoogleTwoFactorAuthenticateService with the key stored on the user. A user qualifies only when
 * two-factor is enabled and a key is present. Generation returns the manual entry key built from
 * that key, and validation checks a submitted pin against it. No method uses the purpose argument.
 */
using System.Threading.Tasks;
using Abp.Dependency;
using Microsoft.AspNetCore.Identity;
using Peltafen.Compliance.Authorization.Users;

namespace Peltafen.Compliance.Authentication.TwoFactor.Google
{
    public class GoogleAuthenticatorProvider : ComplianceServiceBase, IUserTwoFactorTokenProvider<User>, ITransientDependency
    {
        public const string Name = "GoogleAuthenticator";

        private readonly GoogleTwoFactorAuthenticateService _googleTwoFactorAuthenticateService;

        public GoogleAuthenticatorProvider(GoogleTwoFactorAuthenticateService googleTwoFactorAuthenticateService)
        {
            _googleTwoFactorAuthenticateService = googleTwoFactorAuthenticateService;
        }

        public Task<string> GenerateAsync(string purpose, UserManager<User> userManager, User user)
        {
            var setupCode = _googleTwoFactorAuthenticateService.GenerateSetupCode("Peltafen.Compliance", user.EmailAddress, user.GoogleAuthenticatorKey);
            return Task.FromResult(setupCode.ManualEntryKey);
        }

        public Task<bool> ValidateAsync(string purpose, string token, UserManager<User> userManager, User user)
        {
            return Task.FromResult(_googleTwoFactorAuthenticateService.ValidateTwoFactorPin(user.GoogleAuthenticatorKey, token));
        }

        public Task<bool> CanGenerateTwoFactorTokenAsync(UserManager<User> userManager, User user)
        {
            // A null or empty key makes this false, so Identity will not list this provider as
            // valid for that user.
            return Task.FromResult(user.IsTwoFactorEnabled && !string.IsNullOrEmpty(user.GoogleAuthenticatorKey));
        }
    }
}
