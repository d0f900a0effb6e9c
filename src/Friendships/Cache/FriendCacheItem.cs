using System;

namespace Peltafen.Compliance.Friendships.Cache
{
    /// <summary>
    /// One friend in a user's cached friend list.
    /// </summary>
    public class FriendCacheItem
    {
        public const string CacheName = "AppUserFriendCache";

        public static TimeSpan DefaultSlidingExpireTime { get; } = TimeSpan.FromHours(1);

        public int? TenantId { get; set; }

        public long UserId { get; set; }

        public string FriendUserName { get; set; }

        public string FriendTenancyName { get; set; }

        public Guid? FriendProfilePictureId { get; set; }

        public FriendshipState State { get; set; }

        /// <summary>
        /// Messages received from this friend since the user last wrote to the friend.
        /// </summary>
        public int UnreadMessageCount { get; set; }
    }
}
