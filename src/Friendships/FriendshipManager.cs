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
    /// <summary>
    /// Each friendship row holds one user's side; lookups match UserId and FriendUserId within the
    /// owner's tenant.
    /// </summary>
    public class FriendshipManager : ComplianceDomainServiceBase, IFriendshipManager
    {
        private readonly IRepository<Friendship, long> _friendshipRepository;

        public FriendshipManager(
            IRepository<Friendship, long> friendshipRepository
        )
        {
            this._friendshipRepository = friendshipRepository;
        }

        [UnitOfWork]
        public async Task CreateFriendshipAsync(Friendship friendship)
        {
            // Soft-deleted rows stay visible, and the tenant is switched to the friendship's
            // tenant, so calls from another tenant's context still reach the row.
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

        [UnitOfWork]
        public async Task<Friendship> GetFriendshipOrNullAsync(UserIdentifier user, UserIdentifier probableFriend)
        {
            // Runs in the user's tenant; of probableFriend, only UserId is compared and its
            // TenantId is ignored.
            using (this.CurrentUnitOfWork.DisableFilter(AbpDataFilters.SoftDelete))
            using (this.CurrentUnitOfWork.SetTenantId(user.TenantId))
            {
                // Returns null when no row matches; a soft-deleted row can be returned.
                return await this._friendshipRepository.FirstOrDefaultAsync(f => f.UserId == user.UserId && f.FriendUserId == probableFriend.UserId);
            }
        }

        [UnitOfWork]
        public async Task BanFriendAsync(UserIdentifier userIdentifier, UserIdentifier probableFriend)
        {
            var friendship = await this.GetFriendshipOrNullAsync(userIdentifier, probableFriend);

            // A missing or already blocked friendship writes nothing, so repeated calls have no
            // effect.
            if (friendship == null || friendship.State == FriendshipState.Blocked)
            {
                return;
            }

            // Only this user's row changes; the friend's reverse row stays as it was.
            friendship.State = FriendshipState.Blocked;
            await this.UpdateFriendshipAsync(friendship);
        }

        [UnitOfWork]
        public async Task AcceptFriendshipRequestAsync(UserIdentifier userIdentifier, UserIdentifier probableFriend)
        {
            var friendship = await this.GetFriendshipOrNullAsync(userIdentifier, probableFriend);

            // A missing or already accepted friendship writes nothing.
            if (friendship == null || friendship.State == FriendshipState.Accepted)
            {
                return;
            }

            // Only the caller's side is accepted; the reverse row is left unchanged.
            friendship.State = FriendshipState.Accepted;
            await this.UpdateFriendshipAsync(friendship);
        }
    }
}
