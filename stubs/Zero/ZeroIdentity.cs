// Stand-in for Abp.ZeroCore's identity integration (package not served): user and role stores over
// repositories, AbpUserManager / AbpRoleManager over ASP.NET Core Identity's managers, permission
// grants per role, the sign-in manager, security stamp validator, claims principal factory, log-in
// manager and permission checker base classes, and CheckErrors for Identity results.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Abp.Authorization.Roles;
using Abp.Authorization.Users;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Services;
using Abp.Domain.Uow;
using Abp.Localization;
using Abp.MultiTenancy;
using Abp.Runtime.Security;
using Abp.Runtime.Session;
using Abp.UI;
using Abp.Zero.Configuration;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Abp.Authorization.Users
{
    /// <summary>
    /// Backs ASP.NET Core Identity with ABP repositories. The user and role stores map Identity's
    /// calls onto entity fields and repository queries, and save the current unit of work after
    /// each create, update or delete. The managers, stamp validator and permission checker read
    /// roles and grants inside the tenant of the user or principal. CheckErrors turns a failed
    /// Identity result into a user-facing exception. This user store implements only the password,
    /// email, role, security-stamp, two-factor and queryable stores, while ABP's also covers
    /// logins, claims, lockout, phone numbers and tokens.
    /// </summary>
    public class AbpUserStore<TRole, TUser> :
        IUserPasswordStore<TUser>,
        IUserEmailStore<TUser>,
        IUserRoleStore<TUser>,
        IUserSecurityStampStore<TUser>,
        IUserTwoFactorStore<TUser>,
        IQueryableUserStore<TUser>
        where TRole : AbpRole<TUser>
        where TUser : AbpUser<TUser>
    {
        protected IRepository<TUser, long> UserRepository { get; }
        protected IRepository<TRole> RoleRepository { get; }
        protected IRepository<UserRole, long> UserRoleRepository { get; }
        protected IUnitOfWorkManager UnitOfWorkManager { get; }

        public AbpUserStore(
            IUnitOfWorkManager unitOfWorkManager,
            IRepository<TUser, long> userRepository,
            IRepository<TRole> roleRepository,
            IRepository<UserRole, long> userRoleRepository)
        {
            UnitOfWorkManager = unitOfWorkManager;
            UserRepository = userRepository;
            RoleRepository = roleRepository;
            UserRoleRepository = userRoleRepository;
        }

        public IQueryable<TUser> Users => UserRepository.GetAll();

        public Task<string> GetUserIdAsync(TUser user, CancellationToken cancellationToken) => Task.FromResult(user.Id.ToString());

        public Task<string> GetUserNameAsync(TUser user, CancellationToken cancellationToken) => Task.FromResult(user.UserName);

        public Task SetUserNameAsync(TUser user, string userName, CancellationToken cancellationToken)
        {
            user.UserName = userName;
            return Task.CompletedTask;
        }

        public Task<string> GetNormalizedUserNameAsync(TUser user, CancellationToken cancellationToken) => Task.FromResult(user.NormalizedUserName);

        public Task SetNormalizedUserNameAsync(TUser user, string normalizedName, CancellationToken cancellationToken)
        {
            user.NormalizedUserName = normalizedName;
            return Task.CompletedTask;
        }

        public async Task<IdentityResult> CreateAsync(TUser user, CancellationToken cancellationToken)
        {
            await UserRepository.InsertAsync(user);
            await UnitOfWorkManager.Current.SaveChangesAsync();
            return IdentityResult.Success;
        }

        public async Task<IdentityResult> UpdateAsync(TUser user, CancellationToken cancellationToken)
        {
            await UserRepository.UpdateAsync(user);
            await UnitOfWorkManager.Current.SaveChangesAsync();
            return IdentityResult.Success;
        }

        public async Task<IdentityResult> DeleteAsync(TUser user, CancellationToken cancellationToken)
        {
            await UserRepository.DeleteAsync(user);
            await UnitOfWorkManager.Current.SaveChangesAsync();
            return IdentityResult.Success;
        }

        public Task<TUser> FindByIdAsync(string userId, CancellationToken cancellationToken) =>
            long.TryParse(userId, out var id) ? UserRepository.FirstOrDefaultAsync(id) : Task.FromResult<TUser>(null);

        public Task<TUser> FindByNameAsync(string normalizedUserName, CancellationToken cancellationToken) =>
            UserRepository.FirstOrDefaultAsync(u => u.NormalizedUserName == normalizedUserName);

        public Task SetPasswordHashAsync(TUser user, string passwordHash, CancellationToken cancellationToken)
        {
            user.Password = passwordHash;
            return Task.CompletedTask;
        }

        public Task<string> GetPasswordHashAsync(TUser user, CancellationToken cancellationToken) => Task.FromResult(user.Password);

        public Task<bool> HasPasswordAsync(TUser user, CancellationToken cancellationToken) => Task.FromResult(user.Password != null);

        public Task SetEmailAsync(TUser user, string email, CancellationToken cancellationToken)
        {
            user.EmailAddress = email;
            return Task.CompletedTask;
        }

        public Task<string> GetEmailAsync(TUser user, CancellationToken cancellationToken) => Task.FromResult(user.EmailAddress);

        public Task<bool> GetEmailConfirmedAsync(TUser user, CancellationToken cancellationToken) => Task.FromResult(user.IsEmailConfirmed);

        public Task SetEmailConfirmedAsync(TUser user, bool confirmed, CancellationToken cancellationToken)
        {
            user.IsEmailConfirmed = confirmed;
            return Task.CompletedTask;
        }

        public Task<TUser> FindByEmailAsync(string normalizedEmail, CancellationToken cancellationToken) =>
            UserRepository.FirstOrDefaultAsync(u => u.NormalizedEmailAddress == normalizedEmail);

        public Task<string> GetNormalizedEmailAsync(TUser user, CancellationToken cancellationToken) => Task.FromResult(user.NormalizedEmailAddress);

        public Task SetNormalizedEmailAsync(TUser user, string normalizedEmail, CancellationToken cancellationToken)
        {
            user.NormalizedEmailAddress = normalizedEmail;
            return Task.CompletedTask;
        }

        public async Task AddToRoleAsync(TUser user, string normalizedRoleName, CancellationToken cancellationToken)
        {
            using (UnitOfWorkManager.Current.SetTenantId(user.TenantId))
            {
                var role = await RoleRepository.FirstOrDefaultAsync(r => r.NormalizedName == normalizedRoleName)
                           ?? throw new AbpException("Could not find a role with name: " + normalizedRoleName);
                await UserRoleRepository.InsertAsync(new UserRole(user.TenantId, user.Id, role.Id));
            }
        }

        public async Task RemoveFromRoleAsync(TUser user, string normalizedRoleName, CancellationToken cancellationToken)
        {
            using (UnitOfWorkManager.Current.SetTenantId(user.TenantId))
            {
                var role = await RoleRepository.FirstOrDefaultAsync(r => r.NormalizedName == normalizedRoleName);
                if (role != null)
                {
                    await UserRoleRepository.DeleteAsync(ur => ur.UserId == user.Id && ur.RoleId == role.Id);
                }
            }
        }

        public async Task<IList<string>> GetRolesAsync(TUser user, CancellationToken cancellationToken)
        {
            using (UnitOfWorkManager.Current.SetTenantId(user.TenantId))
            {
                var roleIds = UserRoleRepository.GetAll().Where(ur => ur.UserId == user.Id).Select(ur => ur.RoleId);
                return await Task.FromResult(RoleRepository.GetAll().Where(r => roleIds.Contains(r.Id)).Select(r => r.Name).ToList());
            }
        }

        public async Task<bool> IsInRoleAsync(TUser user, string normalizedRoleName, CancellationToken cancellationToken)
        {
            using (UnitOfWorkManager.Current.SetTenantId(user.TenantId))
            {
                var roleIds = UserRoleRepository.GetAll().Where(ur => ur.UserId == user.Id).Select(ur => ur.RoleId);
                return await Task.FromResult(RoleRepository.GetAll().Any(r => roleIds.Contains(r.Id) && r.NormalizedName == normalizedRoleName));
            }
        }

        public Task<IList<TUser>> GetUsersInRoleAsync(string normalizedRoleName, CancellationToken cancellationToken)
        {
            var roleIds = RoleRepository.GetAll().Where(r => r.NormalizedName == normalizedRoleName).Select(r => r.Id);
            var userIds = UserRoleRepository.GetAll().Where(ur => roleIds.Contains(ur.RoleId)).Select(ur => ur.UserId);
            return Task.FromResult<IList<TUser>>(UserRepository.GetAll().Where(u => userIds.Contains(u.Id)).ToList());
        }

        public Task SetSecurityStampAsync(TUser user, string stamp, CancellationToken cancellationToken)
        {
            user.SecurityStamp = stamp;
            return Task.CompletedTask;
        }

        public Task<string> GetSecurityStampAsync(TUser user, CancellationToken cancellationToken) => Task.FromResult(user.SecurityStamp);

        public Task SetTwoFactorEnabledAsync(TUser user, bool enabled, CancellationToken cancellationToken)
        {
            user.IsTwoFactorEnabled = enabled;
            return Task.CompletedTask;
        }

        public Task<bool> GetTwoFactorEnabledAsync(TUser user, CancellationToken cancellationToken) => Task.FromResult(user.IsTwoFactorEnabled);

        public void Dispose()
        {
        }
    }

    public class AbpUserManager<TRole, TUser> : UserManager<TUser>, IDomainService
        where TRole : AbpRole<TUser>, new()
        where TUser : AbpUser<TUser>
    {
        protected AbpRoleManager<TRole, TUser> RoleManager { get; }
        protected IUnitOfWorkManager UnitOfWorkManager { get; }

        public AbpUserManager(
            AbpRoleManager<TRole, TUser> roleManager,
            AbpUserStore<TRole, TUser> store,
            IOptions<IdentityOptions> optionsAccessor,
            IPasswordHasher<TUser> passwordHasher,
            IEnumerable<IUserValidator<TUser>> userValidators,
            IEnumerable<IPasswordValidator<TUser>> passwordValidators,
            ILookupNormalizer keyNormalizer,
            IdentityErrorDescriber errors,
            IServiceProvider services,
            ILogger<UserManager<TUser>> logger,
            IUnitOfWorkManager unitOfWorkManager)
            : base(store, optionsAccessor, passwordHasher, userValidators, passwordValidators, keyNormalizer, errors, services, logger)
        {
            RoleManager = roleManager;
            UnitOfWorkManager = unitOfWorkManager;
        }

        /// <summary>A user is created in its own tenant, so uniqueness is checked among that tenant's users.</summary>
        public override async Task<IdentityResult> CreateAsync(TUser user)
        {
            user.TenantId ??= UnitOfWorkManager.Current?.GetTenantId();
            using (UnitOfWorkManager.Current.SetTenantId(user.TenantId))
            {
                return await base.CreateAsync(user);
            }
        }

        public virtual async Task<TUser> GetUserByIdAsync(long userId)
        {
            return await FindByIdAsync(userId.ToString())
                   ?? throw new AbpException("There is no user with id: " + userId);
        }

        public virtual async Task<TUser> GetUserOrNullAsync(UserIdentifier userIdentifier)
        {
            using (UnitOfWorkManager.Current.SetTenantId(userIdentifier.TenantId))
            {
                return await FindByIdAsync(userIdentifier.UserId.ToString());
            }
        }

        /// <summary>
        /// Only grants that come through the user's roles are checked in this stub, whereas ABP's
        /// user manager also applies permissions granted or denied to the user directly.
        /// </summary>
        public virtual async Task<bool> IsGrantedAsync(long userId, string permissionName)
        {
            var user = await GetUserByIdAsync(userId);
            foreach (var roleName in await GetRolesAsync(user))
            {
                using (UnitOfWorkManager.Current.SetTenantId(user.TenantId))
                {
                    var role = await RoleManager.FindByNameAsync(roleName);
                    if (role != null && await RoleManager.IsGrantedAsync(role.Id, permissionName))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}

namespace Abp.Authorization.Roles
{
    /// <summary>
    /// This stub implements only IQueryableRoleStore, while ABP's role store also stores role
    /// claims and role permissions.
    /// </summary>
    public class AbpRoleStore<TRole, TUser> : IQueryableRoleStore<TRole>
        where TRole : AbpRole<TUser>
        where TUser : AbpUser<TUser>
    {
        protected IRepository<TRole> RoleRepository { get; }
        protected IUnitOfWorkManager UnitOfWorkManager { get; }

        public AbpRoleStore(IUnitOfWorkManager unitOfWorkManager, IRepository<TRole> roleRepository)
        {
            UnitOfWorkManager = unitOfWorkManager;
            RoleRepository = roleRepository;
        }

        public IQueryable<TRole> Roles => RoleRepository.GetAll();

        public async Task<IdentityResult> CreateAsync(TRole role, CancellationToken cancellationToken)
        {
            await RoleRepository.InsertAsync(role);
            await UnitOfWorkManager.Current.SaveChangesAsync();
            return IdentityResult.Success;
        }

        public async Task<IdentityResult> UpdateAsync(TRole role, CancellationToken cancellationToken)
        {
            await RoleRepository.UpdateAsync(role);
            await UnitOfWorkManager.Current.SaveChangesAsync();
            return IdentityResult.Success;
        }

        public async Task<IdentityResult> DeleteAsync(TRole role, CancellationToken cancellationToken)
        {
            await RoleRepository.DeleteAsync(role);
            await UnitOfWorkManager.Current.SaveChangesAsync();
            return IdentityResult.Success;
        }

        public Task<string> GetRoleIdAsync(TRole role, CancellationToken cancellationToken) => Task.FromResult(role.Id.ToString());

        public Task<string> GetRoleNameAsync(TRole role, CancellationToken cancellationToken) => Task.FromResult(role.Name);

        public Task SetRoleNameAsync(TRole role, string roleName, CancellationToken cancellationToken)
        {
            role.Name = roleName;
            return Task.CompletedTask;
        }

        public Task<string> GetNormalizedRoleNameAsync(TRole role, CancellationToken cancellationToken) => Task.FromResult(role.NormalizedName);

        public Task SetNormalizedRoleNameAsync(TRole role, string normalizedName, CancellationToken cancellationToken)
        {
            role.NormalizedName = normalizedName;
            return Task.CompletedTask;
        }

        public Task<TRole> FindByIdAsync(string roleId, CancellationToken cancellationToken) =>
            int.TryParse(roleId, out var id) ? RoleRepository.FirstOrDefaultAsync(id) : Task.FromResult<TRole>(null);

        public Task<TRole> FindByNameAsync(string normalizedRoleName, CancellationToken cancellationToken) =>
            RoleRepository.FirstOrDefaultAsync(r => r.NormalizedName == normalizedRoleName);

        public void Dispose()
        {
        }
    }

    public class AbpRoleManager<TRole, TUser> : RoleManager<TRole>, IDomainService
        where TRole : AbpRole<TUser>, new()
        where TUser : AbpUser<TUser>
    {
        protected IPermissionManager PermissionManager { get; }
        protected IRoleManagementConfig RoleManagementConfig { get; }
        protected IRepository<RolePermissionSetting, long> RolePermissionRepository { get; }
        protected IUnitOfWorkManager UnitOfWorkManager { get; }

        public AbpRoleManager(
            AbpRoleStore<TRole, TUser> store,
            IEnumerable<IRoleValidator<TRole>> roleValidators,
            ILookupNormalizer keyNormalizer,
            IdentityErrorDescriber errors,
            ILogger<RoleManager<TRole>> logger,
            IPermissionManager permissionManager,
            IRoleManagementConfig roleManagementConfig,
            IRepository<RolePermissionSetting, long> rolePermissionRepository,
            IUnitOfWorkManager unitOfWorkManager)
            : base(store, roleValidators, keyNormalizer, errors, logger)
        {
            PermissionManager = permissionManager;
            RoleManagementConfig = roleManagementConfig;
            RolePermissionRepository = rolePermissionRepository;
            UnitOfWorkManager = unitOfWorkManager;
        }

        /// <summary>Creates, in the given tenant, each static role configured for the tenant side.</summary>
        public virtual async Task<IdentityResult> CreateStaticRoles(int tenantId)
        {
            using (UnitOfWorkManager.Current.SetTenantId(tenantId))
            {
                foreach (var definition in RoleManagementConfig.StaticRoles.Where(r => r.Side == MultiTenancySides.Tenant))
                {
                    var role = new TRole { TenantId = tenantId, Name = definition.RoleName, DisplayName = definition.RoleDisplayName, IsStatic = true };
                    var result = await CreateAsync(role);
                    if (!result.Succeeded)
                    {
                        return result;
                    }
                }
            }

            return IdentityResult.Success;
        }

        /// <summary>Grants the role every permission defined for its side (tenant or host).</summary>
        public virtual async Task GrantAllPermissionsAsync(TRole role)
        {
            var side = role.TenantId.HasValue ? MultiTenancySides.Tenant : MultiTenancySides.Host;
            using (UnitOfWorkManager.Current.SetTenantId(role.TenantId))
            {
                var granted = RolePermissionRepository.GetAll().Where(p => p.RoleId == role.Id).Select(p => p.Name).ToList();
                foreach (var permission in PermissionManager.GetAllPermissions(side).Where(p => !granted.Contains(p.Name)))
                {
                    await RolePermissionRepository.InsertAsync(new RolePermissionSetting { TenantId = role.TenantId, RoleId = role.Id, Name = permission.Name, IsGranted = true });
                }

                await UnitOfWorkManager.Current.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Only stored grant rows are read here, whereas ABP's role manager also applies
        /// static-role defaults such as granting all permissions by default.
        /// </summary>
        public virtual Task<bool> IsGrantedAsync(int roleId, string permissionName)
        {
            return Task.FromResult(RolePermissionRepository.GetAll().Any(p => p.RoleId == roleId && p.Name == permissionName && p.IsGranted));
        }
    }
}

namespace Abp.Authorization
{
    public class AbpUserClaimsPrincipalFactory<TUser, TRole> : UserClaimsPrincipalFactory<TUser, TRole>
        where TRole : AbpRole<TUser>, new()
        where TUser : AbpUser<TUser>
    {
        public AbpUserClaimsPrincipalFactory(AbpUserManager<TRole, TUser> userManager, AbpRoleManager<TRole, TUser> roleManager, IOptions<IdentityOptions> optionsAccessor)
            : base(userManager, roleManager, optionsAccessor)
        {
        }

        protected override async Task<ClaimsIdentity> GenerateClaimsAsync(TUser user)
        {
            var identity = await base.GenerateClaimsAsync(user);
            if (user.TenantId.HasValue)
            {
                identity.AddClaim(new Claim(AbpClaimTypes.TenantId, user.TenantId.Value.ToString()));
            }

            return identity;
        }
    }

    public class AbpSignInManager<TTenant, TRole, TUser> : SignInManager<TUser>
        where TTenant : AbpTenant<TUser>
        where TRole : AbpRole<TUser>, new()
        where TUser : AbpUser<TUser>
    {
        /// <summary>
        /// This stub adds nothing to Identity's sign-in manager, while ABP's version adds helpers
        /// such as SignInOrTwoFactorAsync.
        /// </summary>
        public AbpSignInManager(
            AbpUserManager<TRole, TUser> userManager,
            IHttpContextAccessor contextAccessor,
            AbpUserClaimsPrincipalFactory<TUser, TRole> claimsFactory,
            IOptions<IdentityOptions> optionsAccessor,
            ILogger<SignInManager<TUser>> logger,
            IAuthenticationSchemeProvider schemes,
            IUserConfirmation<TUser> confirmation)
            : base(userManager, contextAccessor, claimsFactory, optionsAccessor, logger, schemes, confirmation)
        {
        }
    }

    /// <summary>Checks the cookie's security stamp against the user, inside a unit of work of the principal's tenant.</summary>
    public class AbpSecurityStampValidator<TTenant, TRole, TUser> : SecurityStampValidator<TUser>
        where TTenant : AbpTenant<TUser>
        where TRole : AbpRole<TUser>, new()
        where TUser : AbpUser<TUser>
    {
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        public AbpSecurityStampValidator(
            IOptions<SecurityStampValidatorOptions> options,
            AbpSignInManager<TTenant, TRole, TUser> signInManager,
            ILoggerFactory loggerFactory,
            IUnitOfWorkManager unitOfWorkManager)
            : base(options, signInManager, loggerFactory)
        {
            _unitOfWorkManager = unitOfWorkManager;
        }

        public override async Task ValidateAsync(CookieValidatePrincipalContext context)
        {
            using (var uow = _unitOfWorkManager.Begin())
            using (_unitOfWorkManager.Current.SetTenantId(context.Principal?.FindFirst(AbpClaimTypes.TenantId)?.Value is string tenant ? int.Parse(tenant) : null))
            {
                await base.ValidateAsync(context);
                await uow.CompleteAsync();
            }
        }
    }

    /// <summary>
    /// This stub holds only the user manager, whereas ABP's log-in manager provides the LoginAsync
    /// overloads that authenticate users and record attempts.
    /// </summary>
    public class AbpLogInManager<TTenant, TRole, TUser> : ITransientDependency
        where TTenant : AbpTenant<TUser>
        where TRole : AbpRole<TUser>, new()
        where TUser : AbpUser<TUser>
    {
        protected AbpUserManager<TRole, TUser> UserManager { get; }

        public AbpLogInManager(AbpUserManager<TRole, TUser> userManager)
        {
            UserManager = userManager;
        }
    }

    /// <summary>Grants through the user's roles, read in the user's tenant.</summary>
    public class PermissionChecker<TRole, TUser> : IPermissionChecker, ITransientDependency
        where TRole : AbpRole<TUser>, new()
        where TUser : AbpUser<TUser>
    {
        private readonly AbpUserManager<TRole, TUser> _userManager;
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        public IAbpSession AbpSession { get; set; } = NullAbpSession.Instance;

        public PermissionChecker(AbpUserManager<TRole, TUser> userManager, IUnitOfWorkManager unitOfWorkManager)
        {
            _userManager = userManager;
            _unitOfWorkManager = unitOfWorkManager;
        }

        public Task<bool> IsGrantedAsync(string permissionName) =>
            AbpSession.UserId.HasValue ? IsGrantedAsync(AbpSession.ToUserIdentifier(), permissionName) : Task.FromResult(false);

        public bool IsGranted(string permissionName) => Abp.Threading.AsyncHelper.RunSync(() => IsGrantedAsync(permissionName));

        public async Task<bool> IsGrantedAsync(UserIdentifier user, string permissionName)
        {
            using (var uow = _unitOfWorkManager.Begin())
            using (_unitOfWorkManager.Current.SetTenantId(user.TenantId))
            {
                var granted = await _userManager.IsGrantedAsync(user.UserId, permissionName);
                await uow.CompleteAsync();
                return granted;
            }
        }

        public bool IsGranted(UserIdentifier user, string permissionName) => Abp.Threading.AsyncHelper.RunSync(() => IsGrantedAsync(user, permissionName));
    }
}

namespace Abp.IdentityFramework
{
    public static class IdentityResultExtensions
    {
        /// <summary>
        /// The localizationManager argument is ignored, and error descriptions are joined with
        /// spaces as they stand, whereas ABP localizes each error through it.
        /// </summary>
        public static void CheckErrors(this IdentityResult identityResult, ILocalizationManager localizationManager)
        {
            if (!identityResult.Succeeded)
            {
                throw new UserFriendlyException(string.Join(" ", identityResult.Errors.Select(e => e.Description)));
            }
        }
    }
}
