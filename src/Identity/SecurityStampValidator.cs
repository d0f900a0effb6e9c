/*
 * Rewrites the cookie principal's claims before ABP's security stamp check runs. The user-id claim
 * takes the value of the UserDbId claim, and the replaced user-name claim takes the value of ABP's
 * user-name claim. Existing claims of those two types are dropped first, so each appears once.
 */
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Abp.Authorization;
using Abp.Runtime.Security;
using Abp.Domain.Uow;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Peltafen.Compliance.Authorization;
using Peltafen.Compliance.Authorization.Roles;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.MultiTenancy;

namespace Peltafen.Compliance.Identity
{
    public class SecurityStampValidator : AbpSecurityStampValidator<Tenant, Role, User>
    {
        public SecurityStampValidator(
            IOptions<SecurityStampValidatorOptions> options,
            SignInManager signInManager,
            ILoggerFactory loggerFactory,
            IUnitOfWorkManager unitOfWorkManager)
            : base(options, signInManager, loggerFactory, unitOfWorkManager)
        {
        }

        public override Task ValidateAsync(CookieValidatePrincipalContext context)
        {
            var currentPrincipal = context.Principal;

            // Claims from all identities are merged into one identity that keeps the primary
            // identity's authentication type. Both source claims must exist: FindFirst returns
            // null otherwise, and reading Value throws.
            context.Principal = new ClaimsPrincipal(
                new ClaimsIdentity(
                    currentPrincipal.Claims
                        .Where(c => c.Type != AbpClaimTypes.UserId)
                        .Where(c => c.Type != ReplacedClaimTypes.UserName)
                        .Append(new Claim(AbpClaimTypes.UserId, currentPrincipal.FindFirst(ReplacedClaimTypes.UserDbId).Value))
                        .Append(new Claim(ReplacedClaimTypes.UserName, currentPrincipal.FindFirst(AbpClaimTypes.UserName).Value)),
                    currentPrincipal.Identity.AuthenticationType
                )
            );

            // The base check then runs against the rewritten principal.
            return base.ValidateAsync(context);
        }
    }
}
