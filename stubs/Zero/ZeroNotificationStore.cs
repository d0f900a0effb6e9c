// Stand-in for Abp.ZeroCore's notification store (package not served): notifications, tenant
// notifications, user notifications and subscriptions kept through repositories, each call in a
// unit of work of its own (or the caller's) with the tenant its arguments name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Threading;

namespace Abp.Notifications
{
    /// <summary>
    /// Notifications, tenant notifications, user notifications and subscriptions are read and
    /// written through repositories. Every repository access runs inside InUnitOfWork, which passes
    /// it to StoreUnitOfWork.RunAsync with the tenant its arguments name, or null for notifications
    /// waiting for distribution. That unit of work sets the tenant and saves before it completes.
    /// Every sync method blocks on its async counterpart through AsyncHelper.RunSync. Subscription
    /// lookups share QuerySubscriptions for matching notifiers, and user-notification counts and
    /// deletes share the filters of QueryUserNotifications.
    /// </summary>
    public class NotificationStore : INotificationStore, ITransientDependency
    {
        private readonly IRepository<NotificationInfo, Guid> _notificationRepository;
        private readonly IRepository<TenantNotificationInfo, Guid> _tenantNotificationRepository;
        private readonly IRepository<UserNotificationInfo, Guid> _userNotificationRepository;
        private readonly IRepository<NotificationSubscriptionInfo, Guid> _notificationSubscriptionRepository;
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        public NotificationStore(
            IRepository<NotificationInfo, Guid> notificationRepository,
            IRepository<TenantNotificationInfo, Guid> tenantNotificationRepository,
            IRepository<UserNotificationInfo, Guid> userNotificationRepository,
            IRepository<NotificationSubscriptionInfo, Guid> notificationSubscriptionRepository,
            IUnitOfWorkManager unitOfWorkManager)
        {
            _notificationRepository = notificationRepository;
            _tenantNotificationRepository = tenantNotificationRepository;
            _userNotificationRepository = userNotificationRepository;
            _notificationSubscriptionRepository = notificationSubscriptionRepository;
            _unitOfWorkManager = unitOfWorkManager;
        }

        public Task InsertSubscriptionAsync(NotificationSubscriptionInfo subscription) =>
            InUnitOfWork(subscription.TenantId, () => _notificationSubscriptionRepository.InsertAsync(subscription));

        public void InsertSubscription(NotificationSubscriptionInfo subscription) => AsyncHelper.RunSync(() => InsertSubscriptionAsync(subscription));

        public Task DeleteSubscriptionAsync(UserIdentifier user, string notificationName, string entityTypeName, string entityId) =>
            InUnitOfWork(user.TenantId, () => _notificationSubscriptionRepository.DeleteAsync(s =>
                s.UserId == user.UserId && s.NotificationName == notificationName && s.EntityTypeName == entityTypeName && s.EntityId == entityId));

        public void DeleteSubscription(UserIdentifier user, string notificationName, string entityTypeName, string entityId) =>
            AsyncHelper.RunSync(() => DeleteSubscriptionAsync(user, notificationName, entityTypeName, entityId));

        /// <summary>
        /// A notification waiting for distribution belongs to no tenant.
        /// </summary>
        public Task InsertNotificationAsync(NotificationInfo notification) =>
            InUnitOfWork(null, () => _notificationRepository.InsertAsync(notification));

        public void InsertNotification(NotificationInfo notification) => AsyncHelper.RunSync(() => InsertNotificationAsync(notification));

        public Task<NotificationInfo> GetNotificationOrNullAsync(Guid notificationId) =>
            InUnitOfWork(null, () => _notificationRepository.FirstOrDefaultAsync(notificationId));

        public NotificationInfo GetNotificationOrNull(Guid notificationId) => AsyncHelper.RunSync(() => GetNotificationOrNullAsync(notificationId));

        public Task InsertUserNotificationAsync(UserNotificationInfo userNotification) =>
            InUnitOfWork(userNotification.TenantId, () => _userNotificationRepository.InsertAsync(userNotification));

        public void InsertUserNotification(UserNotificationInfo userNotification) => AsyncHelper.RunSync(() => InsertUserNotificationAsync(userNotification));

        /// <summary>
        /// Subscriptions of every tenant and the host.
        /// </summary>
        public Task<List<NotificationSubscriptionInfo>> GetSubscriptionsAsync(string notificationName, string entityTypeName, string entityId, string targetNotifiers) =>
            InUnitOfWork(null, () =>
            {
                using (_unitOfWorkManager.Current.DisableFilter(AbpDataFilters.MayHaveTenant))
                {
                    return Task.FromResult(QuerySubscriptions(notificationName, entityTypeName, entityId, targetNotifiers));
                }
            });

        public List<NotificationSubscriptionInfo> GetSubscriptions(string notificationName, string entityTypeName, string entityId, string targetNotifiers) =>
            AsyncHelper.RunSync(() => GetSubscriptionsAsync(notificationName, entityTypeName, entityId, targetNotifiers));

        public async Task<List<NotificationSubscriptionInfo>> GetSubscriptionsAsync(int?[] tenantIds, string notificationName, string entityTypeName, string entityId, string targetNotifiers)
        {
            var subscriptions = new List<NotificationSubscriptionInfo>();
            foreach (var tenantId in tenantIds)
            {
                subscriptions.AddRange(await InUnitOfWork(tenantId, () => Task.FromResult(QuerySubscriptions(notificationName, entityTypeName, entityId, targetNotifiers))));
            }

            return subscriptions;
        }

        public List<NotificationSubscriptionInfo> GetSubscriptions(int?[] tenantIds, string notificationName, string entityTypeName, string entityId, string targetNotifiers) =>
            AsyncHelper.RunSync(() => GetSubscriptionsAsync(tenantIds, notificationName, entityTypeName, entityId, targetNotifiers));

        public Task<List<NotificationSubscriptionInfo>> GetSubscriptionsAsync(UserIdentifier user) =>
            InUnitOfWork(user.TenantId, () => _notificationSubscriptionRepository.GetAllListAsync(s => s.UserId == user.UserId));

        public List<NotificationSubscriptionInfo> GetSubscriptions(UserIdentifier user) => AsyncHelper.RunSync(() => GetSubscriptionsAsync(user));

        public Task<bool> IsSubscribedAsync(UserIdentifier user, string notificationName, string entityTypeName, string entityId, string targetNotifiers) =>
            InUnitOfWork(user.TenantId, () => Task.FromResult(
                QuerySubscriptions(notificationName, entityTypeName, entityId, targetNotifiers).Any(s => s.UserId == user.UserId)));

        public bool IsSubscribed(UserIdentifier user, string notificationName, string entityTypeName, string entityId, string targetNotifiers) =>
            AsyncHelper.RunSync(() => IsSubscribedAsync(user, notificationName, entityTypeName, entityId, targetNotifiers));

        public Task UpdateUserNotificationStateAsync(int? tenantId, Guid userNotificationId, UserNotificationState state) =>
            InUnitOfWork(tenantId, async () =>
            {
                var userNotification = await _userNotificationRepository.FirstOrDefaultAsync(userNotificationId);
                if (userNotification != null)
                {
                    userNotification.State = state;
                }
            });

        public void UpdateUserNotificationState(int? tenantId, Guid userNotificationId, UserNotificationState state) =>
            AsyncHelper.RunSync(() => UpdateUserNotificationStateAsync(tenantId, userNotificationId, state));

        public Task UpdateAllUserNotificationStatesAsync(UserIdentifier user, UserNotificationState state) =>
            InUnitOfWork(user.TenantId, async () =>
            {
                foreach (var userNotification in await _userNotificationRepository.GetAllListAsync(n => n.UserId == user.UserId))
                {
                    userNotification.State = state;
                }
            });

        public void UpdateAllUserNotificationStates(UserIdentifier user, UserNotificationState state) =>
            AsyncHelper.RunSync(() => UpdateAllUserNotificationStatesAsync(user, state));

        public Task DeleteUserNotificationAsync(int? tenantId, Guid userNotificationId) =>
            InUnitOfWork(tenantId, () => _userNotificationRepository.DeleteAsync(userNotificationId));

        public void DeleteUserNotification(int? tenantId, Guid userNotificationId) =>
            AsyncHelper.RunSync(() => DeleteUserNotificationAsync(tenantId, userNotificationId));

        public Task DeleteAllUserNotificationsAsync(UserIdentifier user, UserNotificationState? state, DateTime? startDate, DateTime? endDate) =>
            InUnitOfWork(user.TenantId, async () =>
            {
                foreach (var userNotification in QueryUserNotifications(user, state, startDate, endDate).ToList())
                {
                    await _userNotificationRepository.DeleteAsync(userNotification);
                }
            });

        public void DeleteAllUserNotifications(UserIdentifier user, UserNotificationState? state, DateTime? startDate, DateTime? endDate) =>
            AsyncHelper.RunSync(() => DeleteAllUserNotificationsAsync(user, state, startDate, endDate));

        /// <summary>
        /// The newest first, by the time the notification was distributed to the user's tenant.
        /// </summary>
        public Task<List<UserNotificationInfoWithNotificationInfo>> GetUserNotificationsWithNotificationsAsync(UserIdentifier user, UserNotificationState? state, int skipCount, int maxResultCount, DateTime? startDate, DateTime? endDate) =>
            InUnitOfWork(user.TenantId, () =>
            {
                var query = from userNotification in _userNotificationRepository.GetAll()
                            join tenantNotification in _tenantNotificationRepository.GetAll() on userNotification.TenantNotificationId equals tenantNotification.Id
                            where userNotification.UserId == user.UserId
                            select new { userNotification, tenantNotification };
                if (state.HasValue)
                {
                    query = query.Where(x => x.userNotification.State == state.Value);
                }
                if (startDate.HasValue)
                {
                    query = query.Where(x => x.tenantNotification.CreationTime >= startDate.Value);
                }
                if (endDate.HasValue)
                {
                    query = query.Where(x => x.tenantNotification.CreationTime <= endDate.Value);
                }

                return Task.FromResult(query.OrderByDescending(x => x.tenantNotification.CreationTime)
                    .Skip(skipCount).Take(maxResultCount).ToList()
                    .Select(x => new UserNotificationInfoWithNotificationInfo(x.userNotification, x.tenantNotification)).ToList());
            });

        public List<UserNotificationInfoWithNotificationInfo> GetUserNotificationsWithNotifications(UserIdentifier user, UserNotificationState? state, int skipCount, int maxResultCount, DateTime? startDate, DateTime? endDate) =>
            AsyncHelper.RunSync(() => GetUserNotificationsWithNotificationsAsync(user, state, skipCount, maxResultCount, startDate, endDate));

        public Task<int> GetUserNotificationCountAsync(UserIdentifier user, UserNotificationState? state, DateTime? startDate, DateTime? endDate) =>
            InUnitOfWork(user.TenantId, () => Task.FromResult(QueryUserNotifications(user, state, startDate, endDate).Count()));

        public int GetUserNotificationCount(UserIdentifier user, UserNotificationState? state, DateTime? startDate, DateTime? endDate) =>
            AsyncHelper.RunSync(() => GetUserNotificationCountAsync(user, state, startDate, endDate));

        public Task<UserNotificationInfoWithNotificationInfo> GetUserNotificationWithNotificationOrNullAsync(int? tenantId, Guid userNotificationId) =>
            InUnitOfWork(tenantId, () =>
            {
                var found = (from userNotification in _userNotificationRepository.GetAll()
                             join tenantNotification in _tenantNotificationRepository.GetAll() on userNotification.TenantNotificationId equals tenantNotification.Id
                             where userNotification.Id == userNotificationId
                             select new { userNotification, tenantNotification }).FirstOrDefault();
                return Task.FromResult(found == null ? null : new UserNotificationInfoWithNotificationInfo(found.userNotification, found.tenantNotification));
            });

        public UserNotificationInfoWithNotificationInfo GetUserNotificationWithNotificationOrNull(int? tenantId, Guid userNotificationId) =>
            AsyncHelper.RunSync(() => GetUserNotificationWithNotificationOrNullAsync(tenantId, userNotificationId));

        public Task InsertTenantNotificationAsync(TenantNotificationInfo tenantNotificationInfo) =>
            InUnitOfWork(tenantNotificationInfo.TenantId, () => _tenantNotificationRepository.InsertAsync(tenantNotificationInfo));

        public void InsertTenantNotification(TenantNotificationInfo tenantNotificationInfo) =>
            AsyncHelper.RunSync(() => InsertTenantNotificationAsync(tenantNotificationInfo));

        public Task DeleteNotificationAsync(NotificationInfo notification) =>
            InUnitOfWork(null, () => _notificationRepository.DeleteAsync(notification.Id));

        public void DeleteNotification(NotificationInfo notification) => AsyncHelper.RunSync(() => DeleteNotificationAsync(notification));

        /// <summary>
        /// The user's notifications of that name still waiting for distribution, then those
        /// distributed to the user's tenant, the newest first.
        /// </summary>
        public Task<List<GetNotificationsCreatedByUserOutput>> GetNotificationsPublishedByUserAsync(UserIdentifier user, string notificationName, DateTime? startDate, DateTime? endDate) =>
            InUnitOfWork(user.TenantId, () =>
            {
                var waiting = _notificationRepository.GetAll()
                    .Where(n => n.CreatorUserId == user.UserId && n.NotificationName == notificationName)
                    .Where(n => (startDate == null || n.CreationTime >= startDate) && (endDate == null || n.CreationTime <= endDate))
                    .Select(n => new GetNotificationsCreatedByUserOutput
                    {
                        NotificationName = n.NotificationName, Data = n.Data, DataTypeName = n.DataTypeName, Severity = n.Severity, IsPublished = false, CreationTime = n.CreationTime
                    }).ToList();
                var published = _tenantNotificationRepository.GetAll()
                    .Where(n => n.CreatorUserId == user.UserId && n.NotificationName == notificationName)
                    .Where(n => (startDate == null || n.CreationTime >= startDate) && (endDate == null || n.CreationTime <= endDate))
                    .Select(n => new GetNotificationsCreatedByUserOutput
                    {
                        NotificationName = n.NotificationName, Data = n.Data, DataTypeName = n.DataTypeName, Severity = n.Severity, IsPublished = true, CreationTime = n.CreationTime
                    }).ToList();
                return Task.FromResult(waiting.Concat(published).OrderByDescending(n => n.CreationTime).ToList());
            });

        /// <summary>
        /// Subscriptions in the current tenant scope. A subscription without target notifiers takes
        /// every notifier; when targetNotifiers names some, one of them must be among the subscription's.
        /// </summary>
        private List<NotificationSubscriptionInfo> QuerySubscriptions(string notificationName, string entityTypeName, string entityId, string targetNotifiers)
        {
            var subscriptions = _notificationSubscriptionRepository.GetAll()
                .Where(s => s.NotificationName == notificationName && s.EntityTypeName == entityTypeName && s.EntityId == entityId)
                .ToList();
            if (string.IsNullOrWhiteSpace(targetNotifiers))
            {
                return subscriptions;
            }

            var targets = SplitNotifiers(targetNotifiers);
            return subscriptions.Where(s => string.IsNullOrWhiteSpace(s.TargetNotifiers) || SplitNotifiers(s.TargetNotifiers).Intersect(targets).Any()).ToList();
        }

        private static string[] SplitNotifiers(string notifiers) =>
            notifiers.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(n => n.Trim()).ToArray();

        private IQueryable<UserNotificationInfo> QueryUserNotifications(UserIdentifier user, UserNotificationState? state, DateTime? startDate, DateTime? endDate)
        {
            var query = _userNotificationRepository.GetAll().Where(n => n.UserId == user.UserId);
            if (state.HasValue)
            {
                query = query.Where(n => n.State == state.Value);
            }
            if (startDate.HasValue)
            {
                query = query.Where(n => n.CreationTime >= startDate.Value);
            }
            if (endDate.HasValue)
            {
                query = query.Where(n => n.CreationTime <= endDate.Value);
            }

            return query;
        }

        private Task InUnitOfWork(int? tenantId, Func<Task> action) =>
            StoreUnitOfWork.RunAsync(_unitOfWorkManager, tenantId, false, action);

        private Task<T> InUnitOfWork<T>(int? tenantId, Func<Task<T>> action) =>
            StoreUnitOfWork.RunAsync(_unitOfWorkManager, tenantId, false, action);
    }
}
