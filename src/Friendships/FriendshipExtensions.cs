/*
 * Turns a Friendship row into identifiers for its two sides: the owner from TenantId and UserId,
 * and the friend from FriendTenantId and FriendUserId.
 */
using Abp;
using Abp.RealTime;

namespace Peltafen.Compliance.Friendships
{
    public static class FriendshipExtensions
    {
        public static UserIdentifier ToUserIdentifier(this Friendship friendship)
        {
            return new UserIdentifier(friendship.TenantId, friendship.UserId);
        }

        public static UserIdentifier ToFriendIdentifier(this Friendship friendship)
        {
            return new UserIdentifier(friendship.FriendTenantId, friendship.FriendUserId);
        }
    }
}
