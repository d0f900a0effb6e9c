using System.Security.Claims;
using System.Threading.Tasks;
using Abp.Authorization;
using Abp.Runtime.Security;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Options;
using Peltafen.Compliance.Authorization.Roles;

namespace Peltafen.Compliance.Authorization.Users
{
    /// <summary>
    /// Also carries the user's database id and user name under the claim types the security stamp
    /// validator rebuilds the principal from.
    /// </summary>
    public class UserClaimsPrincipalFactory : AbpUserClaimsPrincipalFactory<User, Role>
    {
        public UserClaimsPrincipalFactory(UserManager userManager, RoleManager roleManager, IOptions<IdentityOptions> optionsAccessor)
            : base(userManager, roleManager, optionsAccessor)
        {
        }

        protected override async Task<ClaimsIdentity> GenerateClaimsAsync(User user)
        {
            var identity = await base.GenerateClaimsAsync(user);
            identity.AddClaim(new Claim(ReplacedClaimTypes.UserDbId, user.Id.ToString()));
            identity.AddClaim(new Claim(AbpClaimTypes.UserName, user.UserName));
            return identity;
        }
    }
}
