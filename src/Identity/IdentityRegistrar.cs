/*
 * Registers ABP's ASP.NET Core Identity with the application's tenant, role and user types and its
 * own managers and stores. It also adds the default token providers and a Google Authenticator
 * token provider registered under its Name.
 */
using Abp.Authorization;
using Abp.Configuration;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using Peltafen.Compliance.Authentication.TwoFactor.Google;
using Peltafen.Compliance.Authorization;
using Peltafen.Compliance.Authorization.Roles;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.Storage;

namespace Peltafen.Compliance.Identity
{
    public static class IdentityRegistrar
    {
        public static IdentityBuilder Register(IServiceCollection services)
        {
            services.AddLogging();

            return services.AddAbpIdentity<Tenant, Role, User>(options =>
                {
                    // Two users may not share an email address.
                    options.User.RequireUniqueEmail = true;
                    // User names are read from the AppConsts.UserIdentifier claim type.
                    // SignInManager later switches this option to ReplacedClaimTypes.UserName when
                    // external schemes are listed.
                    options.ClaimsIdentity.UserNameClaimType = AppConsts.UserIdentifier;
                })
                .AddAbpTenantManager<TenantManager>()
                .AddAbpUserStore<UserStore>()
                .AddAbpUserManager<UserManager>()
                .AddAbpRoleStore<RoleStore>()
                .AddAbpRoleManager<RoleManager>()
                .AddAbpSignInManager<SignInManager>()
                .AddAbpSecurityStampValidator<SecurityStampValidator>()
                .AddAbpUserClaimsPrincipalFactory<UserClaimsPrincipalFactory>()
                .AddAbpLogInManager<LogInManager>()
                .AddPermissionChecker<PermissionChecker>()
                .AddDefaultTokenProviders()
                .AddTokenProvider<GoogleAuthenticatorProvider>(GoogleAuthenticatorProvider.Name);
        }
    }
}
