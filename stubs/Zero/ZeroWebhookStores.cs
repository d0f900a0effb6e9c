// Stand-in for Abp.ZeroCore's webhook stores (package not served): subscriptions, webhook events and
// send attempts kept in the tables of Abp's webhook entities through repositories, each call in a
// unit of work of its own (or the caller's) with the tenant its argument names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Application.Services.Dto;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Threading;

namespace Abp.Webhooks
{
    /// <summary>
    /// Webhook subscriptions, events and send attempts are read and written through repositories.
    /// Each call runs in StoreUnitOfWork.RunAsync, under the tenant its argument or entity names.
    /// Lookups and deletes by subscription id, and queries across several tenants, run with the
    /// tenant filter off instead. Every sync method blocks on its async counterpart through
    /// AsyncHelper.RunSync.
    /// </summary>
    public class WebhookSubscriptionsStore : IWebhookSubscriptionsStore, ITransientDependency
    {
        private readonly IRepository<WebhookSubscriptionInfo, Guid> _webhookSubscriptionRepository;
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        public WebhookSubscriptionsStore(IRepository<WebhookSubscriptionInfo, Guid> webhookSubscriptionRepository, IUnitOfWorkManager unitOfWorkManager)
        {
            _webhookSubscriptionRepository = webhookSubscriptionRepository;
            _unitOfWorkManager = unitOfWorkManager;
        }

        /// <summary>
        /// Found by id whatever the tenant (the sender job runs without a session).
        /// </summary>
        public Task<WebhookSubscriptionInfo> GetAsync(Guid id) =>
            StoreUnitOfWork.RunAsync(_unitOfWorkManager, null, true, () => _webhookSubscriptionRepository.FirstOrDefaultAsync(id));

        public WebhookSubscriptionInfo Get(Guid id) => AsyncHelper.RunSync(() => GetAsync(id));

        public Task InsertAsync(WebhookSubscriptionInfo webhookSubscription) =>
            StoreUnitOfWork.RunAsync(_unitOfWorkManager, webhookSubscription.TenantId, false, () => _webhookSubscriptionRepository.InsertAsync(webhookSubscription));

        public void Insert(WebhookSubscriptionInfo webhookSubscription) => AsyncHelper.RunSync(() => InsertAsync(webhookSubscription));

        public Task UpdateAsync(WebhookSubscriptionInfo webhookSubscription) =>
            StoreUnitOfWork.RunAsync(_unitOfWorkManager, webhookSubscription.TenantId, false, () => _webhookSubscriptionRepository.UpdateAsync(webhookSubscription));

        public void Update(WebhookSubscriptionInfo webhookSubscription) => AsyncHelper.RunSync(() => UpdateAsync(webhookSubscription));

        public Task DeleteAsync(Guid id) =>
            StoreUnitOfWork.RunAsync(_unitOfWorkManager, null, true, async () =>
            {
                var subscription = await _webhookSubscriptionRepository.FirstOrDefaultAsync(id);
                if (subscription != null)
                {
                    await _webhookSubscriptionRepository.DeleteAsync(subscription);
                }

                return true;
            });

        public void Delete(Guid id) => AsyncHelper.RunSync(() => DeleteAsync(id));

        public Task<List<WebhookSubscriptionInfo>> GetAllSubscriptionsAsync(int? tenantId) =>
            StoreUnitOfWork.RunAsync(_unitOfWorkManager, tenantId, false, () =>
                _webhookSubscriptionRepository.GetAllListAsync(s => s.TenantId == tenantId));

        public List<WebhookSubscriptionInfo> GetAllSubscriptions(int? tenantId) => AsyncHelper.RunSync(() => GetAllSubscriptionsAsync(tenantId));

        /// <summary>
        /// Active subscriptions of the tenant whose webhook list (a JSON array of names) holds the name.
        /// </summary>
        public Task<List<WebhookSubscriptionInfo>> GetAllSubscriptionsAsync(int? tenantId, string webhookName) =>
            StoreUnitOfWork.RunAsync(_unitOfWorkManager, tenantId, false, () =>
                _webhookSubscriptionRepository.GetAllListAsync(s => s.TenantId == tenantId && s.IsActive && s.Webhooks.Contains("\"" + webhookName + "\"")));

        public List<WebhookSubscriptionInfo> GetAllSubscriptions(int? tenantId, string webhookName) =>
            AsyncHelper.RunSync(() => GetAllSubscriptionsAsync(tenantId, webhookName));

        public Task<List<WebhookSubscriptionInfo>> GetAllSubscriptionsOfTenantsAsync(int?[] tenantIds) =>
            StoreUnitOfWork.RunAsync(_unitOfWorkManager, null, true, () =>
                _webhookSubscriptionRepository.GetAllListAsync(s => tenantIds.Contains(s.TenantId)));

        public List<WebhookSubscriptionInfo> GetAllSubscriptionsOfTenants(int?[] tenantIds) =>
            AsyncHelper.RunSync(() => GetAllSubscriptionsOfTenantsAsync(tenantIds));

        public Task<List<WebhookSubscriptionInfo>> GetAllSubscriptionsOfTenantsAsync(int?[] tenantIds, string webhookName) =>
            StoreUnitOfWork.RunAsync(_unitOfWorkManager, null, true, () =>
                _webhookSubscriptionRepository.GetAllListAsync(s => tenantIds.Contains(s.TenantId) && s.IsActive && s.Webhooks.Contains("\"" + webhookName + "\"")));

        public List<WebhookSubscriptionInfo> GetAllSubscriptionsOfTenants(int?[] tenantIds, string webhookName) =>
            AsyncHelper.RunSync(() => GetAllSubscriptionsOfTenantsAsync(tenantIds, webhookName));

        public Task<bool> IsSubscribedAsync(int? tenantId, string webhookName) =>
            StoreUnitOfWork.RunAsync(_unitOfWorkManager, tenantId, false, async () =>
                await _webhookSubscriptionRepository.CountAsync(s => s.TenantId == tenantId && s.IsActive && s.Webhooks.Contains("\"" + webhookName + "\"")) > 0);

        public bool IsSubscribed(int? tenantId, string webhookName) => AsyncHelper.RunSync(() => IsSubscribedAsync(tenantId, webhookName));
    }

    public class WebhookEventStore : IWebhookEventStore, ITransientDependency
    {
        private readonly IRepository<WebhookEvent, Guid> _webhookEventRepository;
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        public WebhookEventStore(IRepository<WebhookEvent, Guid> webhookEventRepository, IUnitOfWorkManager unitOfWorkManager)
        {
            _webhookEventRepository = webhookEventRepository;
            _unitOfWorkManager = unitOfWorkManager;
        }

        public Task<Guid> InsertAndGetIdAsync(WebhookEvent webhookEvent) =>
            StoreUnitOfWork.RunAsync(_unitOfWorkManager, webhookEvent.TenantId, false, () => _webhookEventRepository.InsertAndGetIdAsync(webhookEvent));

        public Guid InsertAndGetId(WebhookEvent webhookEvent) => AsyncHelper.RunSync(() => InsertAndGetIdAsync(webhookEvent));

        public Task<WebhookEvent> GetAsync(int? tenantId, Guid id) =>
            StoreUnitOfWork.RunAsync(_unitOfWorkManager, tenantId, false, () => _webhookEventRepository.FirstOrDefaultAsync(id));

        public WebhookEvent Get(int? tenantId, Guid id) => AsyncHelper.RunSync(() => GetAsync(tenantId, id));
    }

    public class WebhookSendAttemptStore : IWebhookSendAttemptStore, ITransientDependency
    {
        private readonly IRepository<WebhookSendAttempt, Guid> _webhookSendAttemptRepository;
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        public WebhookSendAttemptStore(IRepository<WebhookSendAttempt, Guid> webhookSendAttemptRepository, IUnitOfWorkManager unitOfWorkManager)
        {
            _webhookSendAttemptRepository = webhookSendAttemptRepository;
            _unitOfWorkManager = unitOfWorkManager;
        }

        /// <summary>
        /// Saved at once, so the generated id is the stored row's when the caller reads it.
        /// </summary>
        public Task InsertAsync(WebhookSendAttempt webhookSendAttempt) =>
            StoreUnitOfWork.RunAsync(_unitOfWorkManager, webhookSendAttempt.TenantId, false, async () =>
            {
                await _webhookSendAttemptRepository.InsertAsync(webhookSendAttempt);
                await _unitOfWorkManager.Current.SaveChangesAsync();
                return true;
            });

        public void Insert(WebhookSendAttempt webhookSendAttempt) => AsyncHelper.RunSync(() => InsertAsync(webhookSendAttempt));

        public Task UpdateAsync(WebhookSendAttempt webhookSendAttempt) =>
            StoreUnitOfWork.RunAsync(_unitOfWorkManager, webhookSendAttempt.TenantId, false, () => _webhookSendAttemptRepository.UpdateAsync(webhookSendAttempt));

        public void Update(WebhookSendAttempt webhookSendAttempt) => AsyncHelper.RunSync(() => UpdateAsync(webhookSendAttempt));

        public Task DeleteAsync(WebhookSendAttempt webhookSendAttempt) =>
            StoreUnitOfWork.RunAsync(_unitOfWorkManager, webhookSendAttempt.TenantId, false, async () =>
            {
                await _webhookSendAttemptRepository.DeleteAsync(webhookSendAttempt);
                return true;
            });

        public void Delete(WebhookSendAttempt webhookSendAttempt) => AsyncHelper.RunSync(() => DeleteAsync(webhookSendAttempt));

        public Task<WebhookSendAttempt> GetAsync(int? tenantId, Guid id) =>
            StoreUnitOfWork.RunAsync(_unitOfWorkManager, tenantId, false, () => _webhookSendAttemptRepository.FirstOrDefaultAsync(id));

        public WebhookSendAttempt Get(int? tenantId, Guid id) => AsyncHelper.RunSync(() => GetAsync(tenantId, id));

        public Task<int> GetSendAttemptCountAsync(int? tenantId, Guid webhookId, Guid webhookSubscriptionId) =>
            StoreUnitOfWork.RunAsync(_unitOfWorkManager, tenantId, false, () =>
                _webhookSendAttemptRepository.CountAsync(a => a.WebhookEventId == webhookId && a.WebhookSubscriptionId == webhookSubscriptionId));

        public int GetSendAttemptCount(int? tenantId, Guid webhookId, Guid webhookSubscriptionId) =>
            AsyncHelper.RunSync(() => GetSendAttemptCountAsync(tenantId, webhookId, webhookSubscriptionId));

        /// <summary>
        /// True when the subscription's last searchCount attempts all failed (no 2xx answer).
        /// </summary>
        public Task<bool> HasXConsecutiveFailAsync(int? tenantId, Guid subscriptionId, int searchCount) =>
            StoreUnitOfWork.RunAsync(_unitOfWorkManager, tenantId, false, () =>
            {
                var lastAttempts = _webhookSendAttemptRepository.GetAll()
                    .Where(a => a.WebhookSubscriptionId == subscriptionId)
                    .OrderByDescending(a => a.CreationTime)
                    .Take(searchCount)
                    .ToList();
                return Task.FromResult(lastAttempts.Count == searchCount && lastAttempts.All(a => !IsSuccess(a)));
            });

        public Task<IPagedResult<WebhookSendAttempt>> GetAllSendAttemptsBySubscriptionAsPagedListAsync(int? tenantId, Guid subscriptionId, int maxResultCount, int skipCount) =>
            StoreUnitOfWork.RunAsync(_unitOfWorkManager, tenantId, false, () =>
            {
                var query = _webhookSendAttemptRepository.GetAllIncluding(a => a.WebhookEvent)
                    .Where(a => a.WebhookSubscriptionId == subscriptionId);
                var totalCount = query.Count();
                var items = query.OrderByDescending(a => a.CreationTime).Skip(skipCount).Take(maxResultCount).ToList();
                return Task.FromResult<IPagedResult<WebhookSendAttempt>>(new PagedResultDto<WebhookSendAttempt>(totalCount, items));
            });

        public IPagedResult<WebhookSendAttempt> GetAllSendAttemptsBySubscriptionAsPagedList(int? tenantId, Guid subscriptionId, int maxResultCount, int skipCount) =>
            AsyncHelper.RunSync(() => GetAllSendAttemptsBySubscriptionAsPagedListAsync(tenantId, subscriptionId, maxResultCount, skipCount));

        public Task<List<WebhookSendAttempt>> GetAllSendAttemptsByWebhookEventIdAsync(int? tenantId, Guid webhookEventId) =>
            StoreUnitOfWork.RunAsync(_unitOfWorkManager, tenantId, false, () =>
                Task.FromResult(_webhookSendAttemptRepository.GetAll()
                    .Where(a => a.WebhookEventId == webhookEventId)
                    .OrderByDescending(a => a.CreationTime)
                    .ToList()));

        public List<WebhookSendAttempt> GetAllSendAttemptsByWebhookEventId(int? tenantId, Guid webhookEventId) =>
            AsyncHelper.RunSync(() => GetAllSendAttemptsByWebhookEventIdAsync(tenantId, webhookEventId));

        private static bool IsSuccess(WebhookSendAttempt attempt) =>
            attempt.ResponseStatusCode.HasValue && (int)attempt.ResponseStatusCode.Value >= 200 && (int)attempt.ResponseStatusCode.Value < 300;
    }
}
