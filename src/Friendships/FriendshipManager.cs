/*
 * Keeps friendships as two directed rows, one owned by each side and stored in that side's tenant.
 * Every read and write here switches the unit of work to the owning row's tenant and turns off the
 * soft-delete filter, so soft-deleted rows count as existing. CreateFriendshipRequestAsync adds
 * whichever of the two rows is missing. BanFriendAsync and AcceptFriendshipRequestAsync change
 * only the caller's own row, and do nothing when it is absent or already in the target state.
 */
using System;
using System.Threading.Tasks;
using Abp;
using Abp.Application.Features;
using Abp.Authorization;
using Abp.Configuration;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Runtime.Caching;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Logging;
using Peltafen.Compliance.Authorization;
using Peltafen.Compliance.Authorization.Roles;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Configuration;
using Peltafen.Compliance.Features;
using Peltafen.Compliance.MultiTenancy;
using Abp.UI;
using Abp.RealTime;
using Abp.Dependency;
using Abp.Events.Bus;

namespace Peltafen.Compliance.Friendships
{
    public class FriendshipManager : ComplianceDomainServiceBase, IFriendshipManager
    {
        private readonly IRepository<Friendship, long> _friendshipRepository;
        private readonly IRepository<Tenant> _tenantRepository;

        public FriendshipManager(
            IRepository<Friendship, long> friendshipRepository,
            IRepository<Tenant> tenantRepository
        )
        {
            this._friendshipRepository = friendshipRepository;
            this._tenantRepository = tenantRepository;
        }

        /// <summary>
        /// Creates the friendship on both sides in the request's state, each side only where it is
        /// missing. The request carries the requester's names, which the friend's row shows; the
        /// requester's row shows the friend's own user and tenancy names.
        /// </summary>
        [UnitOfWork]
        public async Task CreateFriendshipRequestAsync(Friendship friendship)
        {
            var user = friendship.ToUserIdentifier();
            var friend = friendship.ToFriendIdentifier();

            // A row the friend already has, even a soft-deleted one, is left as it is and keeps
            // its state.
            if (await this.GetFriendshipOrNullAsync(friend, user) == null)
            {
                await this.CreateFriendshipAsync(new Friendship(friend, user, friendship.FriendTenancyName, friendship.FriendUserName, friendship.FriendProfilePictureId, friendship.State));
            }

            if (await this.GetFriendshipOrNullAsync(user, friend) == null)
            {
                User friendUser;
                // The friend's user is read under the friend's tenant, so a friend in another
                // tenant, or the host, can be found.
                using (this.CurrentUnitOfWork.SetTenantId(friend.TenantId))
                {
                    friendUser = await this.UserManager.GetUserOrNullAsync(friend);
                }

                // A host friend (null TenantId) has no tenant row, so the tenancy name stays null;
                // a user that is not found likewise leaves the user name null.
                var friendTenant = friend.TenantId.HasValue ? await this._tenantRepository.FirstOrDefaultAsync(friend.TenantId.Value) : null;
                // No profile picture id is known for the friend here, so the requester's row gets
                // null.
                await this.CreateFriendshipAsync(new Friendship(user, friend, friendTenant?.TenancyName, friendUser?.UserName, null, friendship.State));
            }

            // Saved now so that lookups later in the same unit of work find both rows.
            await this.CurrentUnitOfWork.SaveChangesAsync();
        }

        [UnitOfWork]
        public async Task CreateFriendshipAsync(Friendship friendship)
        {
            // Inserting under the row's own TenantId keeps each row in its owner's tenant, even
            // when the caller's session is in another one.
            using (this.CurrentUnitOfWork.DisableFilter(AbpDataFilters.SoftDelete))
            using (this.CurrentUnitOfWork.SetTenantId(friendship.TenantId))
            {
                await this._friendshipRepository.InsertAsync(friendship);
            }
        }

        [UnitOfWork]
        public async Task UpdateFriendshipAsync(Friendship friendship)
        {
            using (this.CurrentUnitOfWork.DisableFilter(AbpDataFilters.SoftDelete))
            using (this.CurrentUnitOfWork.SetTenantId(friendship.TenantId))
            {
                await this._friendshipRepository.UpdateAsync(friendship);
            }
        }

        /// <summary>
        /// Matches on the two user ids only, inside the first user's tenant scope; probableFriend's
        /// TenantId is not compared.
        /// </summary>
        [UnitOfWork]
        public async Task<Friendship> GetFriendshipOrNullAsync(UserIdentifier user, UserIdentifier probableFriend)
        {
            using (this.CurrentUnitOfWork.DisableFilter(AbpDataFilters.SoftDelete))
            using (this.CurrentUnitOfWork.SetTenantId(user.TenantId))
            {
                return await this._friendshipRepository.FirstOrDefaultAsync(f => f.UserId == user.UserId && f.FriendUserId == probableFriend.UserId);
            }
        }

        [UnitOfWork]
        public async Task BanFriendAsync(UserIdentifier userIdentifier, UserIdentifier probableFriend)
        {
            var friendship = await this.GetFriendshipOrNullAsync(userIdentifier, probableFriend);

            // Missing rows and rows that are already blocked end here, so repeated calls write
            // nothing.
            if (friendship == null || friendship.State == FriendshipState.Blocked)
            {
                return;
            }

            friendship.State = FriendshipState.Blocked;
            await this.UpdateFriendshipAsync(friendship);
        }

        [UnitOfWork]
        public async Task AcceptFriendshipRequestAsync(UserIdentifier userIdentifier, UserIdentifier probableFriend)
        {
            var friendship = await this.GetFriendshipOrNullAsync(userIdentifier, probableFriend);

            // Only the caller's row is accepted; the friend's reverse row keeps its state.
            if (friendship == null || friendship.State == FriendshipState.Accepted)
            {
                return;
            }

            friendship.State = FriendshipState.Accepted;
            await this.UpdateFriendshipAsync(friendship);
        }
    }
}
