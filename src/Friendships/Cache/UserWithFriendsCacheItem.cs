/*
 * Cached snapshot of one user with name, tenancy and picture, the friend entries, and the friends'
 * user ids in a separate list that starts empty.
 */
using System;
using System.Collections.Generic;

namespace Peltafen.Compliance.Friendships.Cache
{
    public class UserWithFriendsCacheItem
    {
        public int? TenantId { get; set; }

        public long UserId { get; set; }

        public string TenancyName { get; set; }

        public string UserName { get; set; }

        public Guid? ProfilePictureId { get; set; }

        /// <summary>
        /// Has no initializer, so it stays null unless it is set or filled by deserialization.
        /// </summary>
        public List<FriendCacheItem> Friends { get; set; }

        public List<long> FriendUserIds { get; set; } = new List<long>();
    }
}
