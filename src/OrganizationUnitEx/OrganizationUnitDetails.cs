/*
 * Holds extra data for one organization unit. The unique index on OrganizationUnitId allows at
 * most one row per unit, and soft-deleted rows stay in the table and still count toward that
 * index.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Abp.Organizations;
using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.OrganizationUnitEx;

[Table("OrganizationUnitDetails")]
[Index(nameof(OrganizationUnitId), IsUnique = true)]
public class OrganizationUnitDetails : FullAuditedEntity<long>, IMayHaveTenant, IMustHaveOrganizationUnit
{
    public int? TenantId { get; set; }
    
    [Required]
    public long OrganizationUnitId { get; set; }

    [MaxLength(4000)]
    public string Description { get; set; }
    
    [MaxLength(256)]
    public string Mail { get; set; }

    /// <summary>
    /// Leader_UserId, EmpresaId, SucursalId and LevelId are plain nullable keys with no navigation
    /// properties or ForeignKey attributes in this class.
    /// </summary>
    public long? Leader_UserId { get; set; }
    
    public int? EmpresaId { get; set; }
    
    public int? SucursalId { get; set; }
    
    public virtual long? LevelId { get; set; }
}
