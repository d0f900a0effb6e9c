/*
 * Keeps the cached friend lists in step with friendship and chat message changes by handling
 * entity events. Each friendship event touches two entries: the friend in the owner's list and the
 * owner in the friend's list. Either change happens only when that user's list is already loaded
 * in the cache. Chat message events change the unread count that the message's owner keeps for the
 * other user.
 */
using System.Linq;
using Abp;
using Abp.Dependency;
using Abp.Events.Bus.Entities;
using Abp.Events.Bus.Handlers;
using Peltafen.Compliance.Chat;
using Peltafen.Compliance.Friendships.Cache;
using Abp.Authorization.Users;

namespace Peltafen.Compliance.Friendships.Cache
{
    public partial class UserFriendCacheSyncronizer :
        IEventHandler<EntityCreatedEventData<Friendship>>,
        IEventHandler<EntityDeletedEventData<Friendship>>,
        IEventHandler<EntityUpdatedEventData<Friendship>>,
        IEventHandler<EntityCreatedEventData<ChatMessage>>,
        ITransientDependency
    {
        /// <summary>
        /// AddFriend ignores users whose list is not loaded and friends already present, so
        /// repeated events add nothing twice.
        /// </summary>
        public void HandleEvent(EntityCreatedEventData<Friendship> eventData)
        {
            var userId = new UserIdentifier(eventData.Entity.TenantId, eventData.Entity.UserId);
            var friendUserId = new UserIdentifier(eventData.Entity.FriendTenantId, eventData.Entity.FriendUserId);

            _userFriendsCache.AddFriend(userId, new FriendCacheItem
                                 {
                                     TenantId = eventData.Entity.FriendTenantId,
                                     UserId = eventData.Entity.FriendUserId,
                                     FriendUserName = eventData.Entity.FriendUserName,
                                     FriendTenancyName = eventData.Entity.FriendTenancyName,
                                     FriendProfilePictureId = eventData.Entity.FriendProfilePictureId,
                                     State = eventData.Entity.State
                                 });

            // This entry sits in the friend's list and points back at the owning user. The row names
            // only the friend, so the owner's names come from the owner's loaded item; with the owner
            // not loaded, the friend's own row adds the entry.
            var owner = _userFriendsCache.GetCacheItemOrNull(userId);
            if (owner == null)
            {
                return;
            }

            _userFriendsCache.AddFriend(friendUserId, new FriendCacheItem
                                           {
                                               TenantId = userId.TenantId,
                                               UserId = userId.UserId,
                                               FriendUserName = owner.UserName,
                                               FriendTenancyName = owner.TenancyName,
                                               FriendProfilePictureId = owner.ProfilePictureId,
                                               State = eventData.Entity.State
                                           });
        }

        /// <summary>
        /// Removal matches on tenant id and user id only, so the names copied into both items,
        /// including the friend's names on the reverse entry, have no effect.
        /// </summary>
        public void HandleEvent(EntityDeletedEventData<Friendship> eventData)
        {
            var userId = new UserIdentifier(eventData.Entity.TenantId, eventData.Entity.UserId);
            var friendUserId = new UserIdentifier(eventData.Entity.FriendTenantId, eventData.Entity.FriendUserId);

            _userFriendsCache.RemoveFriend(userId, new FriendCacheItem
                                            {
                                                TenantId = eventData.Entity.FriendTenantId,
                                                UserId = eventData.Entity.FriendUserId,
                                                FriendUserName = eventData.Entity.FriendUserName,
                                                FriendTenancyName = eventData.Entity.FriendTenancyName,
                                                FriendProfilePictureId = eventData.Entity.FriendProfilePictureId
                                            });

            _userFriendsCache.RemoveFriend(friendUserId, new FriendCacheItem
                                          {
                                              TenantId = userId.TenantId,
                                              UserId = userId.UserId,
                                              FriendUserName = eventData.Entity.FriendUserName,
                                              FriendTenancyName = eventData.Entity.FriendTenancyName,
                                              FriendProfilePictureId = eventData.Entity.FriendProfilePictureId
                                          });
        }

        /// <summary>
        /// The owner's entry for the friend is replaced with one built from the row, so the new
        /// state takes effect; UpdateFriend does nothing if that entry is absent.
        /// </summary>
        public void HandleEvent(EntityUpdatedEventData<Friendship> eventData)
        {
            var userId = new UserIdentifier(eventData.Entity.TenantId, eventData.Entity.UserId);
            var friendUserId = new UserIdentifier(eventData.Entity.FriendTenantId, eventData.Entity.FriendUserId);

            _userFriendsCache.UpdateFriend(userId, new FriendCacheItem
            {
                TenantId = eventData.Entity.FriendTenantId,
                UserId = eventData.Entity.FriendUserId,
                FriendUserName = eventData.Entity.FriendUserName,
                FriendTenancyName = eventData.Entity.FriendTenancyName,
                FriendProfilePictureId = eventData.Entity.FriendProfilePictureId,
                State = eventData.Entity.State
            });

            // The row names only the friend; the friend's entry for the owner keeps its own names.
            var ownerEntry = _userFriendsCache.GetCacheItemOrNull(friendUserId)?.Friends.FirstOrDefault(f => f.TenantId == userId.TenantId && f.UserId == userId.UserId);
            // When the friend's list is not loaded or lacks the owner, ownerEntry is null, but
            // UpdateFriend then makes no change, so the null names are never stored.
            _userFriendsCache.UpdateFriend(friendUserId, new FriendCacheItem
            {
                TenantId = userId.TenantId,
                UserId = userId.UserId,
                FriendUserName = ownerEntry?.FriendUserName,
                FriendTenancyName = ownerEntry?.FriendTenancyName,
                FriendProfilePictureId = ownerEntry?.FriendProfilePictureId,
                State = eventData.Entity.State
            });
        }

        /// <summary>
        /// The message row belongs to UserId and concerns TargetUserId; Side decides which count
        /// changes.
        /// </summary>
        public void HandleEvent(EntityCreatedEventData<ChatMessage> eventData)
        {
            var userId = new UserIdentifier(eventData.Entity.TenantId, eventData.Entity.UserId);
            var friendUserId = new UserIdentifier(eventData.Entity.TargetTenantId, eventData.Entity.TargetUserId);
            var side = eventData.Entity.Side;

            if (side == ChatSide.Sender)
            {
                // Sending a message resets the sender's unread count for that friend to zero.
                _userFriendsCache.ResetUnreadMessageCount(userId, friendUserId);
            }
            else if (side == ChatSide.Receiver)
            {
                // A received message adds one unread message for the receiving user; any other
                // Side value changes nothing.
                _userFriendsCache.IncreaseUnreadMessageCount(userId, friendUserId, 1);
            }
        }
    }
}
