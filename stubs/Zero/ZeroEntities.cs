// Stand-in for the entities of Abp.ZeroCore / Abp.Zero.Common (packages not served): users, roles,
// tenants, editions, organization units, permission grants and settings, as this code uses them.
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Application.Editions;
using Abp.Authorization.Users;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace Abp.Authorization.Users
{
    [Table("AbpUsers")]
    public abstract class AbpUserBase : FullAuditedEntity<long>, IMayHaveTenant, IPassivable
    {
        public const string AdminUserName = "admin";

        public virtual int? TenantId { get; set; }

        [Required, StringLength(256)]
        public virtual string UserName { get; set; }

        [StringLength(256)]
        public virtual string NormalizedUserName { get; set; }

        [StringLength(64)]
        public virtual string Name { get; set; }

        [StringLength(64)]
        public virtual string Surname { get; set; }

        /// <summary>
        /// Only UserName carries Required in this stub. In Abp.Zero the email address, name,
        /// surname and password are required as well, so rows missing them pass validation here but
        /// not there.
        /// </summary>
        [StringLength(256)]
        public virtual string EmailAddress { get; set; }

        [StringLength(256)]
        public virtual string NormalizedEmailAddress { get; set; }

        [StringLength(128)]
        public virtual string Password { get; set; }

        [StringLength(128)]
        public virtual string SecurityStamp { get; set; }

        [StringLength(32)]
        public virtual string PhoneNumber { get; set; }

        public virtual bool IsActive { get; set; } = true;

        public virtual bool IsEmailConfirmed { get; set; }

        [StringLength(328)]
        public virtual string EmailConfirmationCode { get; set; }

        public virtual bool IsTwoFactorEnabled { get; set; }

        public virtual bool IsLockoutEnabled { get; set; }

        public virtual DateTime? LockoutEndDateUtc { get; set; }

        public virtual int AccessFailedCount { get; set; }

        [ForeignKey("UserId")]
        public virtual ICollection<UserRole> Roles { get; set; }

        [NotMapped]
        public virtual string FullName => Name + " " + Surname;

        public virtual UserIdentifier ToUserIdentifier() => new UserIdentifier(TenantId, Id);

        public virtual void SetNormalizedNames()
        {
            NormalizedUserName = UserName?.ToUpperInvariant();
            NormalizedEmailAddress = EmailAddress?.ToUpperInvariant();
        }

        public virtual void SetNewEmailConfirmationCode() => EmailConfirmationCode = Guid.NewGuid().ToString("N");
    }

    public abstract class AbpUser<TUser> : AbpUserBase where TUser : AbpUser<TUser>
    {
    }

    [Table("AbpUserRoles")]
    public class UserRole : CreationAuditedEntity<long>, IMayHaveTenant
    {
        public virtual int? TenantId { get; set; }

        public virtual long UserId { get; set; }

        public virtual int RoleId { get; set; }

        public UserRole()
        {
        }

        public UserRole(int? tenantId, long userId, int roleId)
        {
            TenantId = tenantId;
            UserId = userId;
            RoleId = roleId;
        }
    }

    [Table("AbpUserOrganizationUnits")]
    public class UserOrganizationUnit : CreationAuditedEntity<long>, IMayHaveTenant, ISoftDelete
    {
        public virtual int? TenantId { get; set; }

        public virtual long UserId { get; set; }

        public virtual long OrganizationUnitId { get; set; }

        public virtual bool IsDeleted { get; set; }
    }

    public class UserPermissionSetting : PermissionSetting
    {
        public virtual long UserId { get; set; }
    }
}

namespace Abp.Authorization.Roles
{
    [Table("AbpRoles")]
    public abstract class AbpRoleBase : FullAuditedEntity, IMayHaveTenant
    {
        public virtual int? TenantId { get; set; }

        [Required, StringLength(32)]
        public virtual string Name { get; set; }

        [StringLength(32)]
        public virtual string NormalizedName { get; set; }

        [StringLength(64)]
        public virtual string DisplayName { get; set; }

        public virtual bool IsStatic { get; set; }

        public virtual bool IsDefault { get; set; }

        [ForeignKey("RoleId")]
        public virtual ICollection<RolePermissionSetting> Permissions { get; set; }

        public virtual void SetNormalizedName()
        {
            NormalizedName = Name?.ToUpperInvariant();
        }
    }

    public abstract class AbpRole<TUser> : AbpRoleBase where TUser : AbpUser<TUser>
    {
        protected AbpRole()
        {
        }

        protected AbpRole(int? tenantId, string name, string displayName)
        {
            TenantId = tenantId;
            Name = name;
            DisplayName = displayName;
            SetNormalizedName();
        }
    }

    public class RolePermissionSetting : PermissionSetting
    {
        public virtual int RoleId { get; set; }
    }
}

namespace Abp.Authorization
{
    /// <summary>A permission granted (or denied) to a role or a user; one table for both.</summary>
    [Table("AbpPermissions")]
    public abstract class PermissionSetting : CreationAuditedEntity<long>, IMayHaveTenant
    {
        public virtual int? TenantId { get; set; }

        [Required, StringLength(128)]
        public virtual string Name { get; set; }

        public virtual bool IsGranted { get; set; } = true;
    }
}

namespace Abp.Configuration
{
    [Table("AbpSettings")]
    public class Setting : AuditedEntity<long>, IMayHaveTenant
    {
        public virtual int? TenantId { get; set; }

        public virtual long? UserId { get; set; }

        [Required, StringLength(256)]
        public virtual string Name { get; set; }

        public virtual string Value { get; set; }
    }
}

namespace Abp.Application.Editions
{
    [Table("AbpEditions")]
    public class Edition : FullAuditedEntity
    {
        [Required, StringLength(32)]
        public virtual string Name { get; set; }

        [Required, StringLength(64)]
        public virtual string DisplayName { get; set; }

        public Edition()
        {
            Name = Guid.NewGuid().ToString("N");
        }

        public Edition(string displayName) : this()
        {
            DisplayName = displayName;
        }
    }
}

namespace Abp.MultiTenancy
{
    [Table("AbpTenants")]
    public abstract class AbpTenant<TUser> : FullAuditedEntity<int>, IPassivable where TUser : AbpUser<TUser>
    {
        [Required, StringLength(64)]
        public virtual string TenancyName { get; set; }

        [Required, StringLength(128)]
        public virtual string Name { get; set; }

        [StringLength(1024)]
        public virtual string ConnectionString { get; set; }

        public virtual bool IsActive { get; set; } = true;

        public virtual int? EditionId { get; set; }

        [ForeignKey("EditionId")]
        public virtual Edition Edition { get; set; }

        protected AbpTenant()
        {
        }

        protected AbpTenant(string tenancyName, string name)
        {
            TenancyName = tenancyName;
            Name = name;
        }
    }
}

namespace Abp.Organizations
{
    /// <summary>
    /// Only the stored columns are given here. The Abp class also has a Children collection and
    /// static helpers for building and parsing the dotted Code, which this stub lacks.
    /// </summary>
    [Table("AbpOrganizationUnits")]
    public class OrganizationUnit : FullAuditedEntity<long>, IMayHaveTenant
    {
        public virtual int? TenantId { get; set; }

        public virtual long? ParentId { get; set; }

        [ForeignKey("ParentId")]
        public virtual OrganizationUnit Parent { get; set; }

        [Required, StringLength(95)]
        public virtual string Code { get; set; }

        [Required, StringLength(128)]
        public virtual string DisplayName { get; set; }
    }

    public interface IMustHaveOrganizationUnit
    {
        long OrganizationUnitId { get; set; }
    }
}
