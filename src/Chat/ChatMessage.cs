using System;
using System.ComponentModel.DataAnnotations.Schema;
using Abp;
using Abp.Domain.Entities;
using Peltafen.Compliance.Friendships;

namespace Peltafen.Compliance.Chat
{
    /// <summary>
    /// One user's copy of a chat message; the other side's copy shares SharedMessageId.
    /// </summary>
    [Table("AppChatMessages")]
    public class ChatMessage : Entity<long>, IMayHaveTenant
    {
        public virtual int? TenantId { get; set; }

        public virtual long UserId { get; set; }

        public virtual int? TargetTenantId { get; set; }

        public virtual long TargetUserId { get; set; }

        /// <summary>
        /// The state of the owner's friendship with the target when the message was stored.
        /// </summary>
        public virtual FriendshipState FriendshipState { get; set; }

        public virtual ChatSide Side { get; set; }

        public virtual string Message { get; set; }

        public virtual Guid? SharedMessageId { get; set; }

        public ChatMessage(UserIdentifier user, UserIdentifier targetUser, FriendshipState friendshipState, ChatSide side, string message, Guid? sharedMessageId)
        {
            UserId = user.UserId;
            TenantId = user.TenantId;
            TargetUserId = targetUser.UserId;
            TargetTenantId = targetUser.TenantId;
            FriendshipState = friendshipState;
            Side = side;
            Message = message;
            SharedMessageId = sharedMessageId;
        }

        protected ChatMessage()
        {

        }
    }
}
