// Stand-in for the stores Abp.ZeroCore puts behind Abp's services (package not served): settings
// and tenants kept in the database through repositories, and the tenant cache.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.MultiTenancy;

namespace Abp.Configuration
{
    /// <summary>
    /// Settings and tenant rows are read and written through repositories. SettingStore matches
    /// rows on tenant, user and name inside StoreUnitOfWork.RunAsync, whose unit of work sets that
    /// tenant and saves before the scope closes. TenantCache reads a tenant row with the tenant set
    /// to null.
    /// </summary>
    public class SettingStore : ISettingStore, ITransientDependency
    {
        private readonly IRepository<Setting, long> _settingRepository;
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        public SettingStore(IRepository<Setting, long> settingRepository, IUnitOfWorkManager unitOfWorkManager)
        {
            _settingRepository = settingRepository;
            _unitOfWorkManager = unitOfWorkManager;
        }

        public Task<List<SettingInfo>> GetAllListAsync(int? tenantId, long? userId) =>
            InUnitOfWork(tenantId, async () => (await _settingRepository.GetAllListAsync(s => s.UserId == userId && s.TenantId == tenantId))
                .Select(ToInfo).ToList());

        public List<SettingInfo> GetAllList(int? tenantId, long? userId) =>
            Abp.Threading.AsyncHelper.RunSync(() => GetAllListAsync(tenantId, userId));

        public Task<SettingInfo> GetSettingOrNullAsync(int? tenantId, long? userId, string name) =>
            InUnitOfWork(tenantId, async () =>
            {
                var setting = await _settingRepository.FirstOrDefaultAsync(s => s.UserId == userId && s.Name == name && s.TenantId == tenantId);
                return setting == null ? null : ToInfo(setting);
            });

        public SettingInfo GetSettingOrNull(int? tenantId, long? userId, string name) =>
            Abp.Threading.AsyncHelper.RunSync(() => GetSettingOrNullAsync(tenantId, userId, name));

        public Task DeleteAsync(SettingInfo setting) =>
            InUnitOfWork(setting.TenantId, async () =>
            {
                await _settingRepository.DeleteAsync(s => s.UserId == setting.UserId && s.Name == setting.Name && s.TenantId == setting.TenantId);
                return true;
            });

        public void Delete(SettingInfo setting) => Abp.Threading.AsyncHelper.RunSync(() => DeleteAsync(setting));

        public Task CreateAsync(SettingInfo setting) =>
            InUnitOfWork(setting.TenantId, async () =>
            {
                await _settingRepository.InsertAsync(new Setting { TenantId = setting.TenantId, UserId = setting.UserId, Name = setting.Name, Value = setting.Value });
                return true;
            });

        public void Create(SettingInfo setting) => Abp.Threading.AsyncHelper.RunSync(() => CreateAsync(setting));

        public Task UpdateAsync(SettingInfo setting) =>
            InUnitOfWork(setting.TenantId, async () =>
            {
                var stored = await _settingRepository.FirstOrDefaultAsync(s => s.TenantId == setting.TenantId && s.UserId == setting.UserId && s.Name == setting.Name);
                if (stored != null)
                {
                    stored.Value = setting.Value;
                }

                return true;
            });

        public void Update(SettingInfo setting) => Abp.Threading.AsyncHelper.RunSync(() => UpdateAsync(setting));

        private Task<T> InUnitOfWork<T>(int? tenantId, System.Func<Task<T>> action) =>
            StoreUnitOfWork.RunAsync(_unitOfWorkManager, tenantId, false, action);

        private static SettingInfo ToInfo(Setting setting) => new SettingInfo(setting.TenantId, setting.UserId, setting.Name, setting.Value);
    }
}

namespace Abp.MultiTenancy
{
    /// <summary>
    /// Carries no connection string, unlike Abp.ZeroCore's TenantCacheItem, which holds one.
    /// </summary>
    public class TenantCacheItem
    {
        public int Id { get; set; }

        public string TenancyName { get; set; }

        public string Name { get; set; }

        public bool IsActive { get; set; }

        public int? EditionId { get; set; }
    }

    /// <summary>Tenants by id, read from the tenants table the application's DbContext maps.</summary>
    public interface ITenantCache
    {
        TenantCacheItem GetOrNull(int tenantId);
    }

    public class TenantCache<TTenant, TUser> : ITenantCache, ITransientDependency
        where TTenant : AbpTenant<TUser>
        where TUser : Abp.Authorization.Users.AbpUser<TUser>
    {
        private readonly IRepository<TTenant> _tenantRepository;
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        public TenantCache(IRepository<TTenant> tenantRepository, IUnitOfWorkManager unitOfWorkManager)
        {
            _tenantRepository = tenantRepository;
            _unitOfWorkManager = unitOfWorkManager;
        }

        /// <summary>
        /// Each call queries the database. Abp.ZeroCore's TenantCache keeps items in the cache
        /// manager, but here nothing is cached, so a changed tenant is seen on the next call. A
        /// missing id gives null.
        /// </summary>
        public TenantCacheItem GetOrNull(int tenantId)
        {
            using (var uow = _unitOfWorkManager.Begin())
            using (_unitOfWorkManager.Current.SetTenantId(null))
            {
                var item = _tenantRepository.GetAll().Where(t => t.Id == tenantId).Select(t => new TenantCacheItem
                {
                    Id = t.Id, TenancyName = t.TenancyName, Name = t.Name, IsActive = t.IsActive, EditionId = t.EditionId
                }).FirstOrDefault();
                uow.Complete();
                return item;
            }
        }
    }
}

namespace Abp.Domain.Uow
{
    internal static class StoreUnitOfWork
    {
        /// <summary>
        /// Runs a store call in a unit of work (joining the caller's) with the given tenant, or with
        /// the tenant filter off when anyTenant is set. Changes are saved before the tenant scope
        /// ends, so new rows keep that tenant and later calls in the caller's unit of work find them.
        /// </summary>
        public static async Task<T> RunAsync<T>(IUnitOfWorkManager unitOfWorkManager, int? tenantId, bool anyTenant, System.Func<Task<T>> action)
        {
            using (var uow = unitOfWorkManager.Begin())
            {
                T result;
                using (anyTenant ? unitOfWorkManager.Current.DisableFilter(AbpDataFilters.MayHaveTenant) : unitOfWorkManager.Current.SetTenantId(tenantId))
                {
                    result = await action();
                    await unitOfWorkManager.Current.SaveChangesAsync();
                }

                await uow.CompleteAsync();
                return result;
            }
        }

        public static Task RunAsync(IUnitOfWorkManager unitOfWorkManager, int? tenantId, bool anyTenant, System.Func<Task> action) =>
            RunAsync(unitOfWorkManager, tenantId, anyTenant, async () =>
            {
                await action();
                return true;
            });
    }
}
