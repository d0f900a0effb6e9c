/*
 * Answers whether a delegation exists between a source and a target user, loads one by id and
 * deletes one on behalf of its source user. Both existence checks run the same query, one
 * asynchronously through FirstOrDefaultAsync and one synchronously by counting.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Abp;
using Abp.Domain.Repositories;
using Abp.UI;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Authorization.Users;

namespace Peltafen.Compliance.Authorization.Delegation
{
    public partial class UserDelegationManager : ComplianceServiceBase, IUserDelegationManager
    {
        private readonly IRepository<UserDelegation, long> _userDelegationRepository;

        public UserDelegationManager(
            IRepository<UserDelegation, long> userDelegationRepository)
        {
            _userDelegationRepository = userDelegationRepository;
        }

        public async Task<bool> HasActiveDelegationAsync(long sourceUserId, long targetUserId)
        {
            var userDelegation = await GetAllUserDelegations(sourceUserId, targetUserId).FirstOrDefaultAsync();
            return userDelegation != null;
        }

        public bool HasActiveDelegation(long sourceUserId, long targetUserId)
        {
            return GetAllUserDelegations(sourceUserId, targetUserId).Count() > 0;
        }

        public async Task RemoveDelegationAsync(long userDelegationId, UserIdentifier currentUser)
        {
            // A missing delegation and one owned by another user both raise the same Unauthorized
            // message, so callers cannot tell the two cases apart.
            var userDelegation = (await GetAsync(userDelegationId)) ?? throw new UserFriendlyException("Unauthorized");

            // Only the delegation's source user may remove it, so a target user calling with its
            // own id is rejected.
            if (userDelegation.SourceUserId != currentUser.UserId)
            {
                throw new UserFriendlyException("Unauthorized");
            }

            await _userDelegationRepository.DeleteAsync(userDelegationId);
        }

        public async Task<UserDelegation> GetAsync(long userDelegationId)
        {
            return await _userDelegationRepository.FirstOrDefaultAsync(userDelegationId);
        }
    }
}
