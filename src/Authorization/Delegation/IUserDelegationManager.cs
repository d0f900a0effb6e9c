using System.Threading.Tasks;
using Abp;
using Abp.Dependency;

namespace Peltafen.Compliance.Authorization.Delegation
{
    /// <summary>
    /// Transient, so the manager (an AbpServiceBase, not a domain service) is registered by
    /// convention.
    /// </summary>
    public interface IUserDelegationManager : ITransientDependency
    {
        Task<bool> HasActiveDelegationAsync(long sourceUserId, long targetUserId);

        bool HasActiveDelegation(long sourceUserId, long targetUserId);

        Task RemoveDelegationAsync(long userDelegationId, UserIdentifier currentUser);

        Task<UserDelegation> GetAsync(long userDelegationId);
    }
}
