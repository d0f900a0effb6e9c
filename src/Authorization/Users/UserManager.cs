/*
 * Closes ABP's user manager over the application's Role and User types and adds no members, so
 * every identity operation comes from the base. The constructor receives the concrete RoleManager
 * and UserStore, the ASP.NET Core Identity services and the unit-of-work manager, and it forwards
 * all of them in the same order.
 */
using System;
using System.Collections.Generic;
using Abp.Authorization.Users;
using Abp.Domain.Uow;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Peltafen.Compliance.Authorization.Roles;

namespace Peltafen.Compliance.Authorization.Users
{
    public class UserManager : AbpUserManager<Role, User>
    {
        public UserManager(
            RoleManager roleManager,
            UserStore store,
            IOptions<IdentityOptions> optionsAccessor,
            IPasswordHasher<User> passwordHasher,
            IEnumerable<IUserValidator<User>> userValidators,
            IEnumerable<IPasswordValidator<User>> passwordValidators,
            ILookupNormalizer keyNormalizer,
            IdentityErrorDescriber errors,
            IServiceProvider services,
            ILogger<UserManager<User>> logger,
            IUnitOfWorkManager unitOfWorkManager)
            : base(roleManager, store, optionsAccessor, passwordHasher, userValidators, passwordValidators, keyNormalizer, errors, services, logger, unitOfWorkManager)
        {
        }
    }
}
