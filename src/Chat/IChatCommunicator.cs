/*
 * Each method takes the recipients as an already chosen list of online clients, so the caller
 * decides who is notified.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp;
using Abp.RealTime;
using Peltafen.Compliance.Friendships;

namespace Peltafen.Compliance.Chat
{
    /// <summary>
    /// Pushes chat events to the given online clients.
    /// </summary>
    public interface IChatCommunicator
    {
        Task SendMessageToClient(IReadOnlyList<IOnlineClient> clients, ChatMessage message);

        /// <summary>
        /// The friendship is passed along with two flags, so the receiving clients get that context
        /// in the same call.
        /// </summary>
        Task SendFriendshipRequestToClient(IReadOnlyList<IOnlineClient> clients, Friendship friend, bool isOwnRequest, bool isFriendOnline);

        /// <summary>
        /// isConnected covers both connecting and disconnecting in one method.
        /// </summary>
        Task SendUserConnectionChangeToClients(IReadOnlyList<IOnlineClient> clients, UserIdentifier user, bool isConnected);

        Task SendUserStateChangeToClients(IReadOnlyList<IOnlineClient> clients, UserIdentifier user, FriendshipState newState);

        Task SendAllUnreadMessagesOfUserReadToClients(IReadOnlyList<IOnlineClient> clients, UserIdentifier user);

        Task SendReadStateChangeToClients(IReadOnlyList<IOnlineClient> clients, UserIdentifier user);
    }
}
