/*
 * Provides an IChatCommunicator that delivers nothing. Every notification method ignores its
 * clients and payload and completes at once, so code calling it runs through its delivery steps
 * with no client ever notified.
 */
using Abp;
using Abp.Dependency;
using Abp.RealTime;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Peltafen.Compliance.Friendships;

namespace Peltafen.Compliance.Chat
{
    public class NullChatCommunicator : IChatCommunicator
    {
        /// <summary>
        /// Awaiting an already completed Task.FromResult(0) finishes synchronously, so the method
        /// returns a completed task without doing any work; the other five methods follow the same
        /// pattern.
        /// </summary>
        public async Task SendMessageToClient(IReadOnlyList<IOnlineClient> clients, ChatMessage message)
        {
            await Task.FromResult(0);
        }

        public async Task SendFriendshipRequestToClient(IReadOnlyList<IOnlineClient> clients, Friendship friend, bool isOwnRequest, bool isFriendOnline)
        {
            await Task.FromResult(0);
        }

        public async Task SendUserConnectionChangeToClients(IReadOnlyList<IOnlineClient> clients, UserIdentifier user, bool isConnected)
        {
            await Task.FromResult(0);
        }

        public async Task SendUserStateChangeToClients(IReadOnlyList<IOnlineClient> clients, UserIdentifier user, FriendshipState newState)
        {
            await Task.FromResult(0);
        }

        public async Task SendAllUnreadMessagesOfUserReadToClients(IReadOnlyList<IOnlineClient> clients, UserIdentifier user)
        {
            await Task.FromResult(0);
        }

        public async Task SendReadStateChangeToClients(IReadOnlyList<IOnlineClient> clients, UserIdentifier user)
        {
            await Task.FromResult(0);
        }
    }
}
