using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Abp.Authorization.Users;

namespace Peltafen.Compliance.Authorization.Users
{
    /// <summary>
    /// Represents a user in the system.
    /// </summary>
    public class User : AbpUser<User>
    {
        public virtual bool ShouldChangePasswordOnNextLogin { get; set; }

        [StringLength(128)]
        public virtual string GoogleAuthenticatorKey { get; set; }

        /// <summary>
        /// The admin of a new tenant; its password is set by the caller.
        /// </summary>
        public static User CreateTenantAdminUser(int tenantId, string emailAddress)
        {
            var user = new User
            {
                TenantId = tenantId,
                UserName = AdminUserName,
                Name = AdminUserName,
                Surname = AdminUserName,
                EmailAddress = emailAddress,
                Roles = new List<UserRole>()
            };

            user.SetNormalizedNames();

            return user;
        }
    }
}
