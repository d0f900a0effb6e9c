using Abp.Dependency;

namespace Peltafen.Compliance.Authorization.Users
{
    public class UserEmailer : IUserEmailer, ITransientDependency
    {
    }
}
