/*
 * Rebuilds the cached friend-id lists of online friends. Initialize reads the online clients,
 * keeps those whose user id is in friendListCacheItem.FriendUserIds, and reduces them to distinct
 * user identifiers. If any client is online, it then starts a background task that rewrites each
 * such user's FriendUserIds from that user's cached Friends. Initialize does not wait for that
 * task, so it returns before the cache updates finish.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp;
using Abp.Dependency;
using Abp.Events.Bus;
using Abp.Extensions;
using Abp.Runtime.Session;
using Abp.RealTime;
using Abp.Threading;
using Peltafen.Compliance.Debugging;

namespace Peltafen.Compliance.Friendships
{
    public partial class ChatUserStateWatcher: ISingletonDependency
    {
        public void Initialize()
        {
            // Online clients with no user id are no one's friends.
            var friendUserClients = AsyncHelper.RunSync(() => _onlineClientManager.GetAllClientsAsync())
                    .Where(friend => friend.UserId.HasValue && friendListCacheItem.FriendUserIds.Contains(friend.UserId.Value))
                    .ToList();

            // Distinct merges several connections of one user into one identifier.
            // GetValueOrDefault never falls back here, since the filter above kept only clients
            // with a user id.
            var users = friendUserClients.Select(l => new UserIdentifier(l.TenantId, l.UserId.GetValueOrDefault())).Distinct().ToList();

            var allGroupClients = AsyncHelper.RunSync(() => _onlineClientManager.GetAllClientsAsync());
            if (allGroupClients.Count > 0)
            {
                Task.Run(async () => {
                    await this.bulkUpdateCacheItem(users, allGroupClients);
                });
            }
        }

        private async Task bulkUpdateCacheItem(List<UserIdentifier> users, IReadOnlyList<IOnlineClient> allGroupClients)
        {
            foreach (var user in users)
            {
                await this._userFriendsCache.UpdateCacheAsync(user, cache =>
                {
                    // Each listed user's FriendUserIds is rebuilt from its own friends, once each.
                    cache.FriendUserIds.Clear();
                    cache.FriendUserIds.AddRange(cache.Friends
                        .Select(f => f.UserId)
                        .Distinct());
                });
            }
        }
    }
}
