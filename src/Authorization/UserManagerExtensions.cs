/*
 * Adds a UserManager helper that treats the user with id 1 as the admin and loads it.
 */
using System.Threading.Tasks;
using Peltafen.Compliance.Authorization.Users;

namespace Peltafen.Compliance.Authorization
{
    public static class UserManagerExtensions
    {
        public async static Task<User> GetAdminAsync(this UserManager userManager)
        {
            return await userManager.GetUserByIdAsync(1);
        }
    }
}
