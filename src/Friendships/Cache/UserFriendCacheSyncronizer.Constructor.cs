namespace Peltafen.Compliance.Friendships.Cache
{
    public partial class UserFriendCacheSyncronizer
    {
        private readonly IUserFriendsCache _userFriendsCache;

        public UserFriendCacheSyncronizer(IUserFriendsCache userFriendsCache)
        {
            _userFriendsCache = userFriendsCache;
        }
    }
}
