using System.Threading.Tasks;
using Abp.Dependency;
using Microsoft.AspNetCore.Identity;
using Peltafen.Compliance.Authorization.Users;

namespace Peltafen.Compliance.Authentication.TwoFactor.Google
{
    /// <summary>
    /// Identity two-factor token provider for User, registered as a transient ABP dependency.
    /// </summary>
    public class GoogleAuthenticatorProvider : ComplianceServiceBase, IUserTwoFactorTokenProvider<User>, ITransientDependency
    {
        /// <summary>
        /// Identity looks token providers up by their registered name, so changing this breaks that
        /// lookup.
        /// </summary>
        public const string Name = "GoogleAuthenticator";

        public GoogleAuthenticatorProvider(GoogleTwoFactorAuthenticateService googleTwoFactorAuthenticateService)
        {
        }

        public Task<string> GenerateAsync(string purpose, UserManager<User> userManager, User user)
        {
            return Task.FromResult(string.Empty);
        }

        public Task<bool> ValidateAsync(string purpose, string token, UserManager<User> userManager, User user)
        {
            return Task.FromResult(false);
        }

        public Task<bool> CanGenerateTwoFactorTokenAsync(UserManager<User> userManager, User user)
        {
            return Task.FromResult(false);
        }
    }
}
