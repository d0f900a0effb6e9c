using System.Threading.Tasks;
using Abp;
using Abp.Domain.Services;

namespace Peltafen.Compliance.Friendships
{
    public interface IFriendshipManager : IDomainService
    {
        Task CreateFriendshipRequestAsync(Friendship friendship);

        Task UpdateFriendshipAsync(Friendship friendship);

        Task<Friendship> GetFriendshipOrNullAsync(UserIdentifier user, UserIdentifier probableFriend);

        Task BanFriendAsync(UserIdentifier userIdentifier, UserIdentifier probableFriend);

        Task AcceptFriendshipRequestAsync(UserIdentifier userIdentifier, UserIdentifier probableFriend);
    }
}
