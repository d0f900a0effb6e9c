/*
 * Holds each user's friend list in _userCache, keyed by the identifier's ToString text. On first
 * use it fills an entry from a shared cache pool, which builds the item from the database as JSON.
 * Reads return the stored object itself, so the add, remove and update methods edit it in place
 * and only touch users who are already loaded. The unread count methods load the user first and
 * call StoreCacheItem after a change.
 */
using Abp;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Extensions;
using Abp.Json;
using Peltafen.Compliance.Friendships.Cache;
using Newtonsoft.Json;
using System.Linq;
using System;

namespace Peltafen.Compliance.Friendships.Cache
{
    public partial class UserFriendsCache : IUserFriendsCache, ISingletonDependency
    {
        [UnitOfWork]
        public virtual UserWithFriendsCacheItem GetCacheItem(UserIdentifier userIdentifier)
        {
            var cacheItem = GetUserFriendsCacheItemInternal(userIdentifier);

            if (!_userCache.Keys.Contains(userIdentifier.ToString()))
            {
                _userCache.Add(userIdentifier.ToString(), cacheItem);
                return cacheItem;
            }

            return _userCache.Where(cache => cache.Key == userIdentifier.ToString()).First().Value;
        }

        /// <summary>
        /// Never loads anything: it returns null for a user with no entry yet, which lets the event
        /// handlers skip lists nobody has read.
        /// </summary>
        public virtual UserWithFriendsCacheItem GetCacheItemOrNull(UserIdentifier userIdentifier)
        {
            if (!_userCache.Keys.Contains(userIdentifier.ToString()))
            {
                return null;
            }

            return _userCache.Where(cache => cache.Key == userIdentifier.ToString()).First().Value;
        }

        [UnitOfWork]
        public virtual void ResetUnreadMessageCount(UserIdentifier userIdentifier, UserIdentifier friendIdentifier)
        {
            // Loads the user's list if needed; if the friend is not in it, nothing changes and
            // nothing is stored.
            var friend = GetUserFriendsCacheItemInternal(userIdentifier).Friends.FirstOrDefault(f => f.UserId == friendIdentifier.UserId && f.TenantId == friendIdentifier.TenantId);
            if (friend == null)
            {
                return;
            }

            friend.UnreadMessageCount = 0;
            StoreCacheItem(userIdentifier);
        }

        [UnitOfWork]
        public virtual void IncreaseUnreadMessageCount(UserIdentifier userIdentifier, UserIdentifier friendIdentifier, int change)
        {
            // An item built from the database just now already counts the stored message.
            var wasLoaded = IsCacheItemLoaded(userIdentifier);
            var friend = GetUserFriendsCacheItemInternal(userIdentifier).Friends.FirstOrDefault(f => f.UserId == friendIdentifier.UserId && f.TenantId == friendIdentifier.TenantId);
            // Example: an item built in this call whose stored count, new message included, is 3
            // stays at 3; an item that was already loaded at 2 becomes 3.
            if (friend == null || !wasLoaded)
            {
                return;
            }

            friend.UnreadMessageCount += change;
            StoreCacheItem(userIdentifier);
        }

        /// <summary>
        /// FriendUserIds receives the user id alone, without a tenant, beside the full entry.
        /// </summary>
        public void AddFriend(UserIdentifier userIdentifier, FriendCacheItem friend)
        {
            var user = GetCacheItemOrNull(userIdentifier);

            if (user == null)
            {
                return;
            }

            if (user.Friends.ContainsFriend(friend))
            {
                return;
            }

            user.Friends.Add(friend);
            user.FriendUserIds.Add(friend.UserId);
        }

        public void RemoveFriend(UserIdentifier userIdentifier, FriendCacheItem friend)
        {
            var user = GetCacheItemOrNull(userIdentifier);

            if (user == null || !user.Friends.ContainsFriend(friend))
            {
                return;
            }

            user.Friends.RemoveAll(f => f.TenantId == friend.TenantId && f.UserId == friend.UserId);
            // FriendUserIds holds user ids without tenants, so every id equal to the friend's user
            // id is removed, whatever tenant it came from.
            user.FriendUserIds.RemoveAll(id => id == friend.UserId);
        }

        public void UpdateFriend(UserIdentifier userIdentifier, FriendCacheItem friend)
        {
            var user = GetCacheItemOrNull(userIdentifier);

            if (user == null || !user.Friends.ContainsFriend(friend))
            {
                return;
            }

            // The entry is replaced as a whole, so every value of the passed item, unread count
            // included, takes the place of the old one.
            user.Friends.RemoveAll(f => f.TenantId == friend.TenantId && f.UserId == friend.UserId);
            user.Friends.Add(friend);
        }

        [UnitOfWork]
        protected virtual UserWithFriendsCacheItem GetUserFriendsCacheItemInternal(UserIdentifier userIdentifier)
        {
            string cachedUserFriendsJson = null;
            // The pool is asked only when no local entry exists; its factory runs when the pool
            // has no value for the key and turns the database item into JSON.
            if (GetCacheItemOrNull(userIdentifier) == null)
            {
                cachedUserFriendsJson = _cachePool.Get(userIdentifier.ToUserIdentifierString(), key => GetUserFriendsCacheItemFromDatabase(userIdentifier).ToJsonString()) as string;
            }

            // With a local entry present, the JSON text is rebuilt from that entry instead, and
            // the key check below then skips deserializing.
            var cachedUserFriends = cachedUserFriendsJson.IsNullOrEmpty() ? GetCacheItemOrNull(userIdentifier).ToJsonString() : cachedUserFriendsJson;

            if (!_userCache.Keys.Contains(userIdentifier.ToString()))
            {
                // A new object is deserialized for each load, so later edits change this object
                // and not the pool's stored JSON text.
                _userCache.Add(userIdentifier.ToString(), JsonConvert.DeserializeObject<UserWithFriendsCacheItem>(cachedUserFriends));
            }
            return _userCache.Where(cache => cache.Key == userIdentifier.ToString()).First().Value;
        }
    }
}
