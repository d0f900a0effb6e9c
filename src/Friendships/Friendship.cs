using System;
using System.ComponentModel.DataAnnotations.Schema;
using Abp;
using Abp.Domain.Entities;

namespace Peltafen.Compliance.Friendships
{
    /// <summary>
    /// One user's side of a friendship; the friend's side is a row of its own.
    /// </summary>
    [Table("AppFriendships")]
    public class Friendship : Entity<long>, IMayHaveTenant, ISoftDelete
    {
        public virtual int? TenantId { get; set; }

        public virtual long UserId { get; set; }

        public virtual int? FriendTenantId { get; set; }

        public virtual long FriendUserId { get; set; }

        public virtual string FriendUserName { get; set; }

        public virtual string FriendTenancyName { get; set; }

        public virtual Guid? FriendProfilePictureId { get; set; }

        public virtual FriendshipState State { get; set; }

        public virtual bool IsDeleted { get; set; }

        public Friendship(UserIdentifier user, UserIdentifier probableFriend, string probableFriendTenancyName, string probableFriendUserName, Guid? probableFriendProfilePictureId, FriendshipState state)
        {
            TenantId = user.TenantId;
            UserId = user.UserId;
            FriendTenantId = probableFriend.TenantId;
            FriendUserId = probableFriend.UserId;
            FriendTenancyName = probableFriendTenancyName;
            FriendUserName = probableFriendUserName;
            FriendProfilePictureId = probableFriendProfilePictureId;
            State = state;
        }

        protected Friendship()
        {

        }
    }
}
