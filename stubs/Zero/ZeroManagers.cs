// Stand-in for Abp.Zero.Common's tenant and edition managers and for Abp.ZeroCore's AddAbpIdentity
// registration (packages not served).
using System;
using System.Linq;
using System.Threading.Tasks;
using Abp.Application.Editions;
using Abp.Authorization;
using Abp.Authorization.Roles;
using Abp.Authorization.Users;
using Abp.Configuration;
using Abp.Domain.Repositories;
using Abp.Domain.Services;
using Abp.Domain.Uow;
using Abp.Localization;
using Abp.MultiTenancy;
using Abp.UI;
using Microsoft.AspNetCore.Identity;

namespace Abp.MultiTenancy
{
    /// <summary>
    /// Tenant and edition managers look up entities by id, and their Get variants throw when none
    /// is found. The tenant manager rejects a tenancy name that another tenant already holds. The
    /// service-collection extensions register Identity, together with each given type under itself
    /// and its base type or service type.
    /// </summary>
    public abstract class AbpTenantManager<TTenant, TUser> : IDomainService
        where TTenant : AbpTenant<TUser>
        where TUser : AbpUser<TUser>
    {
        public IUnitOfWorkManager UnitOfWorkManager { get; set; }

        public ILocalizationManager LocalizationManager { get; set; }

        public ISettingManager SettingManager { get; set; }

        protected IRepository<TTenant> TenantRepository { get; }

        protected AbpTenantManager(IRepository<TTenant> tenantRepository)
        {
            TenantRepository = tenantRepository;
        }

        public virtual async Task CreateAsync(TTenant tenant)
        {
            if (await TenantRepository.FirstOrDefaultAsync(t => t.TenancyName == tenant.TenancyName) != null)
            {
                // The message is fixed English in this stub, while ABP builds it from a localized
                // text.
                throw new UserFriendlyException("Tenancy name " + tenant.TenancyName + " is already taken.");
            }

            await TenantRepository.InsertAsync(tenant);
        }

        public virtual async Task UpdateAsync(TTenant tenant)
        {
            if (await TenantRepository.FirstOrDefaultAsync(t => t.TenancyName == tenant.TenancyName && t.Id != tenant.Id) != null)
            {
                throw new UserFriendlyException("Tenancy name " + tenant.TenancyName + " is already taken.");
            }

            await TenantRepository.UpdateAsync(tenant);
        }

        public virtual Task<TTenant> FindByIdAsync(int id) => TenantRepository.FirstOrDefaultAsync(id);

        public virtual async Task<TTenant> GetByIdAsync(int id)
        {
            return await FindByIdAsync(id) ?? throw new AbpException("There is no tenant with id: " + id);
        }
    }
}

namespace Abp.Application.Editions
{
    public abstract class AbpEditionManager : IDomainService
    {
        protected IRepository<Edition> EditionRepository { get; }

        protected AbpEditionManager(IRepository<Edition> editionRepository)
        {
            EditionRepository = editionRepository;
        }

        public virtual Task<Edition> FindByIdAsync(int id) => EditionRepository.FirstOrDefaultAsync(id);

        public virtual async Task<Edition> GetByIdAsync(int id)
        {
            return await FindByIdAsync(id) ?? throw new AbpException("There is no edition with id: " + id);
        }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class AbpZeroServiceCollectionExtensions
    {
        public static IdentityBuilder AddAbpIdentity<TTenant, TRole, TUser>(this IServiceCollection services, Action<IdentityOptions> setupAction)
            where TTenant : AbpTenant<TUser>
            where TRole : AbpRole<TUser>, new()
            where TUser : AbpUser<TUser>
        {
            services.AddTransient<ITenantCache, TenantCache<TTenant, TUser>>();
            return services.AddIdentity<TUser, TRole>(setupAction);
        }

        private static IdentityBuilder AddAs(this IdentityBuilder builder, Type implementation, params Type[] services)
        {
            builder.Services.AddTransient(implementation);
            foreach (var service in services)
            {
                builder.Services.AddTransient(service, implementation);
            }

            return builder;
        }

        public static IdentityBuilder AddAbpTenantManager<TTenantManager>(this IdentityBuilder builder) =>
            builder.AddAs(typeof(TTenantManager), typeof(TTenantManager).BaseType);

        public static IdentityBuilder AddAbpUserStore<TUserStore>(this IdentityBuilder builder) =>
            builder.AddAs(typeof(TUserStore), typeof(TUserStore).BaseType, typeof(IUserStore<>).MakeGenericType(builder.UserType));

        public static IdentityBuilder AddAbpRoleStore<TRoleStore>(this IdentityBuilder builder) =>
            builder.AddAs(typeof(TRoleStore), typeof(TRoleStore).BaseType, typeof(IRoleStore<>).MakeGenericType(builder.RoleType));

        public static IdentityBuilder AddAbpUserManager<TUserManager>(this IdentityBuilder builder) =>
            builder.AddAs(typeof(TUserManager), typeof(TUserManager).BaseType, typeof(UserManager<>).MakeGenericType(builder.UserType));

        public static IdentityBuilder AddAbpRoleManager<TRoleManager>(this IdentityBuilder builder) =>
            builder.AddAs(typeof(TRoleManager), typeof(TRoleManager).BaseType, typeof(RoleManager<>).MakeGenericType(builder.RoleType));

        public static IdentityBuilder AddAbpSignInManager<TSignInManager>(this IdentityBuilder builder) =>
            builder.AddAs(typeof(TSignInManager), typeof(TSignInManager).BaseType, typeof(SignInManager<>).MakeGenericType(builder.UserType));

        public static IdentityBuilder AddAbpSecurityStampValidator<TValidator>(this IdentityBuilder builder) =>
            builder.AddAs(typeof(TValidator), typeof(TValidator).BaseType, typeof(ISecurityStampValidator));

        public static IdentityBuilder AddAbpUserClaimsPrincipalFactory<TFactory>(this IdentityBuilder builder) =>
            builder.AddAs(typeof(TFactory), typeof(TFactory).BaseType, typeof(IUserClaimsPrincipalFactory<>).MakeGenericType(builder.UserType));

        public static IdentityBuilder AddAbpLogInManager<TLogInManager>(this IdentityBuilder builder) =>
            builder.AddAs(typeof(TLogInManager), typeof(TLogInManager).BaseType);

        public static IdentityBuilder AddPermissionChecker<TPermissionChecker>(this IdentityBuilder builder) =>
            builder.AddAs(typeof(TPermissionChecker), typeof(IPermissionChecker));
    }
}
