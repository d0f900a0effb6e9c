using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Json;
using Abp.Runtime.Caching;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Chat;
using Peltafen.Compliance.MultiTenancy;

namespace Peltafen.Compliance.Friendships.Cache
{
    public partial class UserFriendsCache
    {
        private readonly Dictionary<string, UserWithFriendsCacheItem> _userCache;
        private readonly ICache _cachePool;
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly IRepository<Friendship, long> _friendshipRepository;
        private readonly IRepository<ChatMessage, long> _chatMessageRepository;
        private readonly IRepository<User, long> _userRepository;
        private readonly IRepository<Tenant> _tenantRepository;

        public UserFriendsCache(
            ICacheManager cacheManager,
            IUnitOfWorkManager unitOfWorkManager,
            IRepository<Friendship, long> friendshipRepository,
            IRepository<ChatMessage, long> chatMessageRepository,
            IRepository<User, long> userRepository,
            IRepository<Tenant> tenantRepository)
        {
            _userCache = new Dictionary<string, UserWithFriendsCacheItem>();
            _cachePool = cacheManager.GetCache(FriendCacheItem.CacheName);
            _unitOfWorkManager = unitOfWorkManager;
            _friendshipRepository = friendshipRepository;
            _chatMessageRepository = chatMessageRepository;
            _userRepository = userRepository;
            _tenantRepository = tenantRepository;
        }

        /// <summary>
        /// Changes the user's item in place and stores it back to the cache pool.
        /// </summary>
        [UnitOfWork]
        public virtual async Task UpdateCacheAsync(UserIdentifier userIdentifier, Action<UserWithFriendsCacheItem> update)
        {
            var cacheItem = GetUserFriendsCacheItemInternal(userIdentifier);
            update(cacheItem);
            await _cachePool.SetAsync(userIdentifier.ToUserIdentifierString(), cacheItem.ToJsonString());
        }

        protected virtual void StoreCacheItem(UserIdentifier userIdentifier)
        {
            _cachePool.Set(userIdentifier.ToUserIdentifierString(), GetCacheItemOrNull(userIdentifier).ToJsonString());
        }

        /// <summary>
        /// True when the user's item is in memory or in the cache pool, so reading it does not
        /// build it from the database.
        /// </summary>
        protected virtual bool IsCacheItemLoaded(UserIdentifier userIdentifier)
        {
            return GetCacheItemOrNull(userIdentifier) != null || _cachePool.GetOrDefault(userIdentifier.ToUserIdentifierString()) != null;
        }

        /// <summary>
        /// Builds the item of a user not loaded yet from the user's own friendship rows. A friend's
        /// unread count is the number of messages received from that friend after the last one the
        /// user sent to the friend, as the synchronizer counts them.
        /// </summary>
        protected virtual UserWithFriendsCacheItem GetUserFriendsCacheItemFromDatabase(UserIdentifier userIdentifier)
        {
            using (var uow = _unitOfWorkManager.Begin())
            {
                UserWithFriendsCacheItem cacheItem;
                using (_unitOfWorkManager.Current.SetTenantId(userIdentifier.TenantId))
                {
                    var user = _userRepository.FirstOrDefault(userIdentifier.UserId);
                    var tenant = userIdentifier.TenantId.HasValue ? _tenantRepository.FirstOrDefault(userIdentifier.TenantId.Value) : null;

                    var friendships = _friendshipRepository.GetAll()
                        .Where(f => f.UserId == userIdentifier.UserId)
                        .ToList();

                    cacheItem = new UserWithFriendsCacheItem
                    {
                        TenantId = userIdentifier.TenantId,
                        UserId = userIdentifier.UserId,
                        TenancyName = tenant?.TenancyName,
                        UserName = user?.UserName,
                        Friends = friendships.Select(f => new FriendCacheItem
                        {
                            TenantId = f.FriendTenantId,
                            UserId = f.FriendUserId,
                            FriendUserName = f.FriendUserName,
                            FriendTenancyName = f.FriendTenancyName,
                            FriendProfilePictureId = f.FriendProfilePictureId,
                            State = f.State,
                            UnreadMessageCount = GetUnreadMessageCountFromDatabase(userIdentifier, f.ToFriendIdentifier())
                        }).ToList(),
                        FriendUserIds = friendships.Select(f => f.FriendUserId).ToList()
                    };
                }

                uow.Complete();
                return cacheItem;
            }
        }

        private int GetUnreadMessageCountFromDatabase(UserIdentifier userIdentifier, UserIdentifier friendIdentifier)
        {
            var messages = _chatMessageRepository.GetAll()
                .Where(m => m.UserId == userIdentifier.UserId
                            && m.TenantId == userIdentifier.TenantId
                            && m.TargetUserId == friendIdentifier.UserId
                            && m.TargetTenantId == friendIdentifier.TenantId);

            var lastSentMessageId = messages.Where(m => m.Side == ChatSide.Sender).Max(m => (long?)m.Id) ?? 0;

            return messages.Count(m => m.Side == ChatSide.Receiver && m.Id > lastSentMessageId);
        }
    }
}
