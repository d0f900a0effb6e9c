/*
 * Stores and delivers one-to-one chat messages between users identified by user id and tenant id.
 * SendMessageAsync first checks the friendship between the two users. It then writes two rows that
 * share one Guid: the sender's copy and the receiver's copy, each owned by that user.
 * SaveAndSendMessageAsync inserts one such row through Save and pushes it to its owner's online
 * clients. GetUnreadMessageCount and FindMessageAsync read back those per-owner rows.
 */
using Abp;
using Abp.Authorization;
using Abp.Collections.Extensions;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Services;
using Abp.Domain.Uow;
using Abp.Extensions;
using Abp.MultiTenancy;
using Abp.RealTime;
using Abp.Threading;
using System;
using System.Linq;
using System.Threading.Tasks;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Friendships;
using Peltafen.Compliance.Friendships.Cache;

namespace Peltafen.Compliance.Chat
{
    /// <summary>
    /// For calls that pass through ABP's interception, every public method requires an
    /// authenticated user.
    /// </summary>
    [AbpAuthorize]
    public class ChatMessageManager : ComplianceDomainServiceBase, IChatMessageManager, IDomainService, ITransientDependency
    {
        private readonly IFriendshipManager _friendshipManager;
        private readonly IChatCommunicator _chatCommunicator;
        private readonly IOnlineClientManager<ChatChannel> _onlineClientManager;
        private readonly UserManager _userManager;
        private readonly ITenantCache _tenantCache;
        private readonly IUserFriendsCache _userFriendsCache;
        private readonly IUserEmailer _userEmailer;
        /// <summary>
        /// Holds one row per side of each message; the two rows are told apart by ChatSide and
        /// linked by the shared message id.
        /// </summary>
        private readonly IRepository<ChatMessage, long> _chatMessageRepository;
        private readonly IChatFeatureChecker _chatFeatureChecker;

        public ChatMessageManager(
            IFriendshipManager friendshipManager,
            IChatCommunicator chatCommunicator,
            IOnlineClientManager<ChatChannel> onlineClientManager,
            UserManager userManager,
            ITenantCache tenantCache,
            IUserFriendsCache userFriendsCache,
            IUserEmailer userEmailer,
            IRepository<ChatMessage, long> chatMessageRepository, IChatFeatureChecker chatFeatureChecker)
        {
            _friendshipManager = friendshipManager;
            _chatCommunicator = chatCommunicator;
            _onlineClientManager = onlineClientManager;
            _userManager = userManager;
            _tenantCache = tenantCache;
            _userFriendsCache = userFriendsCache;
            _userEmailer = userEmailer;
            _chatMessageRepository = chatMessageRepository;
            _chatFeatureChecker = chatFeatureChecker;
        }

        public async Task SendMessageAsync(
            UserIdentifier sender,
            UserIdentifier receiver,
            string message,
            string senderTenancyName,
            string senderUserName,
            Guid? senderProfilePictureId)
        {
            var friendship = await _friendshipManager.GetFriendshipOrNullAsync(sender, receiver);
            // With no friendship yet, one is created directly in the Accepted state, so a first
            // message needs no approval; a Blocked friendship ends the call silently with nothing
            // stored or sent.
            if (friendship == null)
            {
                //Create friendship request if not exists
                await _friendshipManager.CreateFriendshipRequestAsync(new Friendship(sender, receiver, senderTenancyName, senderUserName, senderProfilePictureId, FriendshipState.Accepted));
            }
            else if (friendship.State == FriendshipState.Blocked)
            {
                //Do not send message
                return;
            }

            // The same Guid on both rows lets the two copies be matched. The second call swaps the
            // identifiers, so that copy is owned by the receiver and pushed to the receiver's
            // clients.
            var sharedMessageId = Guid.NewGuid();
            await SaveAndSendMessageAsync(sender, receiver, message, sharedMessageId, ChatSide.Sender);
            await SaveAndSendMessageAsync(receiver, sender, message, sharedMessageId, ChatSide.Receiver);
        }

        [UnitOfWork]
        public virtual long Save(ChatMessage message)
        {
            return _chatMessageRepository.InsertAndGetId(message);
        }

        [UnitOfWork]
        public virtual int GetUnreadMessageCount(UserIdentifier sender, UserIdentifier receiver)
        {
            // Both user id and tenant id are matched, so equal user ids in different tenants are
            // not counted together. A sent message is read once the receiver has replied after it.
            var messages = _chatMessageRepository.GetAll().Where(cm => cm.TargetUserId == receiver.UserId
                                                    && cm.TargetTenantId == receiver.TenantId
                                                    && cm.UserId == sender.UserId
                                                    && cm.TenantId == sender.TenantId);
            // Receiver-side rows in this set are the other user's replies. The cast to long? makes
            // Max yield null on an empty set, which maps to 0 so every sent row counts. Ids serve
            // as message order: sent ids 5, 7, 9 with reply id 8 give 1 unread.
            var lastReplyId = messages.Where(cm => cm.Side == ChatSide.Receiver).Max(cm => (long?)cm.Id) ?? 0;

            return messages.Count(cm => cm.Side == ChatSide.Sender && cm.Id > lastReplyId);
        }

        /// <summary>
        /// Filters on the owning user as well as the id, so an id that belongs to another owner's
        /// row yields null.
        /// </summary>
        public async Task<ChatMessage> FindMessageAsync(int id, long userId)
        {
            return await _chatMessageRepository
                .FirstOrDefaultAsync(cm => cm.UserId == userId
                                               && cm.Id == id);
        }

        private async Task SaveAndSendMessageAsync(
            UserIdentifier senderIdentifier,
            UserIdentifier receiverIdentifier,
            string message,
            Guid sharedMessageId,
            ChatSide side)
        {
            var friendship = await _friendshipManager.GetFriendshipOrNullAsync(senderIdentifier, receiverIdentifier);
            // Each row is built from the friendship as seen from its owner's side; if that owner
            // has no friendship record, this copy is neither saved nor pushed.
            if (friendship == null)
            {
                return;
            }

            var chatMessage = new ChatMessage(senderIdentifier, receiverIdentifier, friendship.State, side, message, sharedMessageId);
            Save(chatMessage);

            //Send message to sender's clients if online
            var senderClients = await _onlineClientManager.GetAllByUserIdAsync(senderIdentifier);
            // Delivery failures are logged and swallowed, so the saved row stays and the caller
            // still writes the second copy.
            try
            {
                await _chatCommunicator.SendMessageToClient(senderClients, chatMessage);
            }
            catch (Exception ex)
            {
                Logger.Warn("Could not send chat message to user: " + senderIdentifier);
                Logger.Warn(ex.ToString(), ex);
            }
        }
    }
}
