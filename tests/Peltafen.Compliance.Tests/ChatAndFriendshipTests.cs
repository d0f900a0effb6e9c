using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Abp;
using Abp.Authorization;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.RealTime;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Chat;
using Peltafen.Compliance.Friendships;
using Peltafen.Compliance.Friendships.Cache;
using Peltafen.Compliance.MultiTenancy;
using Xunit;

namespace Peltafen.Compliance.Tests
{
    /// <summary>
    /// Each test gets a fresh tenant with users alice and bob, and the session set to alice.
    /// </summary>
    public class ChatAndFriendshipTests : ComplianceTestBase
    {
        private readonly int _tenantId;
        private readonly UserIdentifier _a, _b;

        public ChatAndFriendshipTests()
        {
            var tenantId = 0;
            // The tenant is inserted from the host context because it does not exist yet. The
            // constructor cannot await, so it blocks on the result.
            WithUnitOfWorkAsync(null, async () => tenantId = await Resolve<IRepository<Tenant>>().InsertAndGetIdAsync(new Tenant("acme", "Acme"))).GetAwaiter().GetResult();
            _tenantId = tenantId;
            _a = NewUserAsync("alice").GetAwaiter().GetResult();
            _b = NewUserAsync("bob").GetAwaiter().GetResult();
            // Chat calls check the session, so it is set only after both users exist.
            AbpSession.TenantId = _tenantId;
            AbpSession.UserId = _a.UserId;
        }

        private IChatMessageManager Chat => Resolve<IChatMessageManager>();
        private IFriendshipManager Friendships => Resolve<IFriendshipManager>();
        private IUserFriendsCache Cache => Resolve<IUserFriendsCache>();

        private Task Uow(Func<Task> action) => WithUnitOfWorkAsync(_tenantId, action);

        private async Task<UserIdentifier> NewUserAsync(string name)
        {
            var user = new User { TenantId = _tenantId, UserName = name, Name = name, Surname = "Test", EmailAddress = name + "@acme.test", IsActive = true };
            await WithUnitOfWorkAsync(_tenantId, async () =>
            {
                user.SetNormalizedNames();
                Assert.True((await Resolve<UserManager>().CreateAsync(user)).Succeeded);
            });
            return user.ToUserIdentifier();
        }

        private Task SendAsync(UserIdentifier sender, UserIdentifier receiver, string senderName, string text) =>
            Uow(() => Chat.SendMessageAsync(sender, receiver, text, "acme", senderName, null));

        private async Task<Friendship> GetFriendshipAsync(UserIdentifier user, UserIdentifier friend)
        {
            Friendship friendship = null;
            await Uow(async () => friendship = await Friendships.GetFriendshipOrNullAsync(user, friend));
            return friendship;
        }

        private ChatMessage[] Messages()
        {
            ChatMessage[] messages = null;
            // Messages are read inside a tenant unit of work, so rows from other tenants are
            // filtered out.
            WithUnitOfWork(_tenantId, () => messages = Resolve<IRepository<ChatMessage, long>>().GetAllList().ToArray());
            return messages;
        }

        /// <summary>
        /// Returns null when the user's cached friend list has no entry with that tenant and user
        /// id.
        /// </summary>
        private FriendCacheItem Friend(UserIdentifier user, UserIdentifier friend) =>
            Cache.GetCacheItem(user).Friends.SingleOrDefault(f => f.TenantId == friend.TenantId && f.UserId == friend.UserId);

        [Fact]
        public async Task Sending_befriends_stores_both_sides_and_counts_unread()
        {
            await SendAsync(_a, _b, "alice", "hi");
            await SendAsync(_a, _b, "alice", "there");

            Assert.Equal(2, Friend(_b, _a).UnreadMessageCount);
            Assert.Equal(2, Chat.GetUnreadMessageCount(_a, _b));
            Assert.Equal(("alice", FriendshipState.Accepted), (Friend(_b, _a).FriendUserName, (await GetFriendshipAsync(_b, _a)).State));
            Assert.Equal(("bob", FriendshipState.Accepted), (Friend(_a, _b).FriendUserName, (await GetFriendshipAsync(_a, _b)).State));

            var messages = Messages();
            // Each send stores one copy per side: 2 messages × 2 sides = 4 rows.
            Assert.Equal(4, messages.Length);
            Assert.All(messages.GroupBy(m => m.SharedMessageId), copies =>
            {
                // Both copies of a message share a SharedMessageId. Ordered by Side, the sender's
                // copy comes first, and the two copies mirror owner and target.
                Assert.Equal(new[] { (_a.UserId, _b.UserId, ChatSide.Sender), (_b.UserId, _a.UserId, ChatSide.Receiver) },
                    copies.OrderBy(m => m.Side).Select(m => (m.UserId, m.TargetUserId, m.Side)).ToArray());
                Assert.Single(copies.Select(m => m.Message).Distinct());
            });

            // Replying resets the replier's unread count and raises the other side's.
            await SendAsync(_b, _a, "bob", "hello");
            Assert.Equal(0, Friend(_b, _a).UnreadMessageCount);
            Assert.Equal(1, Friend(_a, _b).UnreadMessageCount);
            Assert.Equal((0, 1), (Chat.GetUnreadMessageCount(_a, _b), Chat.GetUnreadMessageCount(_b, _a)));
        }

        [Fact]
        public async Task Blocking_own_side_drops_messages_and_anonymous_callers_are_refused()
        {
            await SendAsync(_a, _b, "alice", "hi");
            await Uow(() => Friendships.BanFriendAsync(_a, _b));
            // Alice blocked bob on her own side, so her next send stores nothing and the count
            // stays at the first message's 2 rows.
            await SendAsync(_a, _b, "alice", "dropped");
            Assert.Equal(2, Messages().Length);

            // With no session user, the call is refused even though the sender is passed
            // explicitly.
            AbpSession.UserId = null;
            await Assert.ThrowsAsync<AbpAuthorizationException>(() => SendAsync(_a, _b, "alice", "anonymous"));
            Assert.Throws<AbpAuthorizationException>(() => Chat.GetUnreadMessageCount(_a, _b));
        }

        [Fact]
        public async Task Save_find_and_unread_count_match_owner_target_and_tenants()
        {
            long id = 0;
            // Save is synchronous and writes a single row, so it is wrapped in Task.FromResult to
            // run inside the unit of work.
            await Uow(() => Task.FromResult(id = Chat.Save(new ChatMessage(_a, _b, FriendshipState.Accepted, ChatSide.Sender, "saved", Guid.NewGuid()))));

            Assert.Equal(1, Chat.GetUnreadMessageCount(_a, _b));
            Assert.Equal(0, Chat.GetUnreadMessageCount(_b, _a));
            // The same user id under another tenant counts 0, so tenants take part in the match.
            Assert.Equal(0, Chat.GetUnreadMessageCount(_a, new UserIdentifier(_tenantId + 1, _b.UserId)));
            await Uow(async () =>
            {
                Assert.Equal("saved", (await Chat.FindMessageAsync((int)id, _a.UserId)).Message);
                // The lookup also matches the owning user, so bob cannot find alice's row by its
                // id.
                Assert.Null(await Chat.FindMessageAsync((int)id, _b.UserId));
            });
        }

        [Fact]
        public void Feature_checker_allows_same_tenant_and_host_to_host_only()
        {
            var checker = Resolve<IChatFeatureChecker>();

            // No exception for two tenants or for host to host; only mixing host with a tenant
            // throws.
            checker.CheckChatFeatures(3, 3);
            checker.CheckChatFeatures(3, 5);
            checker.CheckChatFeatures(null, null);
            Assert.Throws<AbpAuthorizationException>(() => checker.CheckChatFeatures(3, null));
            Assert.Throws<AbpAuthorizationException>(() => checker.CheckChatFeatures(null, 5));
        }

        [Fact]
        public async Task Friendship_manager_creates_both_sides_and_bans_accepts_updates_one_side_including_deleted_rows()
        {
            var request = new Friendship(_a, _b, "acme", "alice", null, FriendshipState.Accepted);
            // One request creates both sides, each filled with the other user's names.
            await Uow(() => Friendships.CreateFriendshipRequestAsync(request));

            // Looked up from the host context: each lookup runs in the user's tenant.
            Friendship ab = null, ba = null;
            await WithUnitOfWorkAsync(null, async () =>
            {
                ab = await Friendships.GetFriendshipOrNullAsync(_a, _b);
                ba = await Friendships.GetFriendshipOrNullAsync(_b, _a);
            });
            Assert.Equal(("bob", "acme", _b.UserId), (ab.FriendUserName, ab.FriendTenancyName, ab.FriendUserId));
            Assert.Equal(("alice", "acme", _a.UserId), (ba.FriendUserName, ba.FriendTenancyName, ba.FriendUserId));

            await Uow(() => Friendships.BanFriendAsync(_a, _b));
            // Banning changes only the banning user's side.
            Assert.Equal(FriendshipState.Blocked, (await GetFriendshipAsync(_a, _b)).State);
            Assert.Equal(FriendshipState.Accepted, (await GetFriendshipAsync(_b, _a)).State);
            await Uow(() => Friendships.AcceptFriendshipRequestAsync(_a, _b));
            Assert.Equal(FriendshipState.Accepted, (await GetFriendshipAsync(_a, _b)).State);

            // The delete is soft: the row stays with IsDeleted set, and the manager still finds
            // and updates it.
            await Uow(() => Resolve<IRepository<Friendship, long>>().DeleteAsync(ab.Id));
            var deleted = await GetFriendshipAsync(_a, _b);
            Assert.True(deleted.IsDeleted);
            deleted.FriendUserName = "robert";
            await Uow(() => Friendships.UpdateFriendshipAsync(deleted));
            Assert.Equal("robert", (await GetFriendshipAsync(_a, _b)).FriendUserName);

            // A repeated request adds no row where a side, even a deleted one, exists.
            await Uow(() => Friendships.CreateFriendshipRequestAsync(request));
            await Uow(async () =>
            {
                // The soft-delete filter is turned off so deleted rows are counted too; still 2
                // means no new row.
                using (Resolve<IUnitOfWorkManager>().Current.DisableFilter(AbpDataFilters.SoftDelete))
                {
                    Assert.Equal(2, await Resolve<IRepository<Friendship, long>>().CountAsync());
                }
            });
        }

        [Fact]
        public async Task Friend_cache_follows_friendships_added_updated_and_removed_on_both_sides()
        {
            Assert.Empty(Cache.GetCacheItem(_a).Friends);
            Assert.Empty(Cache.GetCacheItem(_b).Friends);

            await Uow(() => Friendships.CreateFriendshipRequestAsync(new Friendship(_a, _b, "acme", "alice", null, FriendshipState.Accepted)));
            Assert.Equal(("bob", "acme"), (Friend(_a, _b).FriendUserName, Friend(_a, _b).FriendTenancyName));
            Assert.Equal(("alice", "acme"), (Friend(_b, _a).FriendUserName, Friend(_b, _a).FriendTenancyName));
            Assert.Equal((_b.UserId, _a.UserId), (Assert.Single(Cache.GetCacheItem(_a).FriendUserIds), Assert.Single(Cache.GetCacheItem(_b).FriendUserIds)));

            // After bob bans alice, both users' cache entries show Blocked, though the database
            // changes only bob's side.
            await Uow(() => Friendships.BanFriendAsync(_b, _a));
            Assert.Equal(("alice", FriendshipState.Blocked), (Friend(_b, _a).FriendUserName, Friend(_b, _a).State));
            Assert.Equal(("bob", FriendshipState.Blocked), (Friend(_a, _b).FriendUserName, Friend(_a, _b).State));

            // Removing one side clears the friend entries and ids in both users' caches.
            await Uow(() => Resolve<IRepository<Friendship, long>>().DeleteAsync(f => f.UserId == _b.UserId));
            Assert.Empty(Cache.GetCacheItem(_a).Friends);
            Assert.Empty(Cache.GetCacheItem(_b).Friends);
            Assert.Empty(Cache.GetCacheItem(_a).FriendUserIds);
            Assert.Empty(Cache.GetCacheItem(_b).FriendUserIds);
        }

        [Fact]
        public async Task State_watcher_refreshes_friend_lists_of_online_friends_in_the_background()
        {
            await SendAsync(_a, _b, "alice", "hi");
            var clients = Resolve<IOnlineClientManager<ChatChannel>>();
            await clients.AddAsync(new OnlineClient("a-1", "127.0.0.1", _tenantId, _a.UserId));
            await clients.AddAsync(new OnlineClient("b-1", "127.0.0.1", _tenantId, _b.UserId));
            // A second tab of alice, a stranger and an anonymous visitor are online too.
            await clients.AddAsync(new OnlineClient("a-2", "127.0.0.1", _tenantId, _a.UserId));
            await clients.AddAsync(new OnlineClient("c-1", "127.0.0.1", _tenantId, (await NewUserAsync("carol")).UserId));
            await clients.AddAsync(new OnlineClient("anonymous", "127.0.0.1", _tenantId, null));
            // This is the live collection the watcher refreshes in place, which lets the loop
            // below watch it change.
            var friendIdsOfB = Cache.GetCacheItem(_b).FriendUserIds;
            Assert.Equal(new[] { _a.UserId }, friendIdsOfB.ToArray());
            friendIdsOfB.Add(-1); // a stale id the refresh drops

            // The refresh runs in the background, so the loop polls every 20 ms for up to 5 s.
            Resolve<ChatUserStateWatcher>().Initialize();

            var watch = Stopwatch.StartNew();
            while (friendIdsOfB.Contains(-1) && watch.ElapsedMilliseconds < 5000)
            {
                await Task.Delay(20);
            }

            // Alice's two tabs give a single id. Carol and the anonymous client are not friends,
            // so they are never added.
            Assert.Equal(new[] { _a.UserId }, friendIdsOfB.ToArray());
            Assert.Equal(new[] { _b.UserId }, Cache.GetCacheItem(_a).FriendUserIds.ToArray());
        }
    }
}
