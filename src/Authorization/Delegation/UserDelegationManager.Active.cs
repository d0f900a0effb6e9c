using System.Linq;
using Abp.Timing;

namespace Peltafen.Compliance.Authorization.Delegation
{
    public partial class UserDelegationManager
    {
        /// <summary>
        /// Delegations from sourceUserId to targetUserId whose period includes the current time,
        /// both ends inclusive.
        /// </summary>
        public IQueryable<UserDelegation> GetAllUserDelegations(long sourceUserId, long targetUserId)
        {
            var now = Clock.Now;
            return _userDelegationRepository.GetAll()
                .Where(e => e.SourceUserId == sourceUserId && e.TargetUserId == targetUserId)
                .Where(e => e.StartTime <= now && e.EndTime >= now);
        }
    }
}
