/*
 * Defines named user positions for each tenant. The unique index on Name and TenantId keeps names
 * distinct within a tenant, and soft-deleted rows still count toward that index.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.OrganizationUnitEx;

[Table("UserPosition")]
[Index("Name", "TenantId", IsUnique = true)]
public class UserPosition : FullAuditedEntity<long>, IMayHaveTenant
{
    public virtual int? TenantId { get; set; }
    
    [MaxLength(256)]
    public virtual string Name { get; set; }
    
    public bool? UseAsDefaultInNewTenants { get; set; }
}
