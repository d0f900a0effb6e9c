/*
 * ABP sign-in manager bound to the application's user manager and claims factory. It differs from
 * the base only when listing external authentication schemes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp;
using Abp.Application.Features;
using Abp.Authorization;
using Abp.Configuration;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Runtime.Caching;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Logging;
using Peltafen.Compliance.Authorization;
using Peltafen.Compliance.Authorization.Roles;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Configuration;
using Peltafen.Compliance.MultiTenancy;

namespace Peltafen.Compliance.Identity
{
    public class SignInManager : AbpSignInManager<Tenant, Role, User>
    {
        public SignInManager(
            UserManager userManager,
            IHttpContextAccessor contextAccessor,
            UserClaimsPrincipalFactory claimsFactory,
            Microsoft.Extensions.Options.IOptions<IdentityOptions> optionsAccessor,
            ILogger<SignInManager<User>> logger,
            IAuthenticationSchemeProvider schemes,
            IUserConfirmation<User> confirmation)
            : base(userManager, contextAccessor, claimsFactory, optionsAccessor, logger, schemes, confirmation)
        {
        }

        /// <summary>
        /// Before the base lists the external schemes, this sets the user-name claim type on the
        /// IdentityOptions object this manager holds to ReplacedClaimTypes.UserName. That replaces
        /// the AppConsts.UserIdentifier value set at registration, and the change stays on that
        /// object for later calls that read it.
        /// </summary>
        public async override Task<IEnumerable<AuthenticationScheme>> GetExternalAuthenticationSchemesAsync()
        {
            Options.ClaimsIdentity.UserNameClaimType = ReplacedClaimTypes.UserName;

            return await base.GetExternalAuthenticationSchemesAsync();
        }
    }
}
