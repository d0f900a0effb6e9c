/*
 * Defines an audited, soft-deletable level that may belong to a tenant and is stored in the Level
 * table. It has a required name of up to 256 characters and an optional description of up to 4000.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace Peltafen.Compliance.OrganizationUnitEx;

[Table("Level")]
public class Level : FullAuditedEntity<long>, IMayHaveTenant
{
    public virtual int? TenantId { get; set; }

    [Required]
    [MaxLength(256)]
    public virtual string Name { get; set; }
    
    [MaxLength(4000)]
    public virtual string Description { get; set; }
    
    public bool? UseAsDefaultInNewTenants { get; set; }
    
    public bool Erasable { get; set; }
}
