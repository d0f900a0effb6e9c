/*
 * Domain service contract for sending, storing, counting and finding chat messages; each sent
 * message carries the sender's tenancy name, user name and profile picture id.
 */
using System;
using System.Threading.Tasks;
using Abp;
using Abp.Domain.Services;

namespace Peltafen.Compliance.Chat
{
    public interface IChatMessageManager : IDomainService
    {
        Task SendMessageAsync(UserIdentifier sender, UserIdentifier receiver, string message, string senderTenancyName, string senderUserName, Guid? senderProfilePictureId);

        long Save(ChatMessage message);

        int GetUnreadMessageCount(UserIdentifier sender, UserIdentifier receiver);

        Task<ChatMessage> FindMessageAsync(int id, long userId);
    }
}
