/*
 * Matches a friend in a list by tenant id and user id together, ignoring names, picture and state.
 */
using System.Collections.Generic;
using System.Linq;

namespace Peltafen.Compliance.Friendships.Cache
{
    public static class FriendCacheItemExtensions
    {
        public static bool ContainsFriend(this List<FriendCacheItem> items, FriendCacheItem item)
        {
            return items.Any(f => f.TenantId == item.TenantId && f.UserId == item.UserId);
        }
    }
}
