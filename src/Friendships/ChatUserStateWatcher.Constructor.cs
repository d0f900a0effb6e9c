using Abp.RealTime;
using Abp.Runtime.Session;
using Peltafen.Compliance.Friendships.Cache;

namespace Peltafen.Compliance.Friendships
{
    public partial class ChatUserStateWatcher
    {
        private readonly IOnlineClientManager _onlineClientManager;
        private readonly IUserFriendsCache _userFriendsCache;
        private readonly IAbpSession _abpSession;

        public ChatUserStateWatcher(
            IOnlineClientManager onlineClientManager,
            IUserFriendsCache userFriendsCache,
            IAbpSession abpSession)
        {
            _onlineClientManager = onlineClientManager;
            _userFriendsCache = userFriendsCache;
            _abpSession = abpSession;
        }

        /// <summary>
        /// The cached friend list of the session's user; empty when no user is signed in.
        /// </summary>
        private UserWithFriendsCacheItem friendListCacheItem
        {
            get
            {
                var user = _abpSession.ToUserIdentifier();
                return user == null ? new UserWithFriendsCacheItem() : _userFriendsCache.GetCacheItem(user);
            }
        }
    }
}
