/*
 * Records an audited, soft-deletable assignment of a user within an organization unit, with an
 * optional position id. The rows carry no tenant id.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;
using Abp.Organizations;

namespace Peltafen.Compliance.OrganizationUnitEx;

[Table("OrganizationUnitUserPosition")]
public class OrganizationUnitUserPosition : FullAuditedEntity<long>, IMustHaveOrganizationUnit
{
    public virtual long OrganizationUnitId { get; set; }
    
    public virtual long UserId { get; set; }

    public virtual long? PositionId { get; set; }
}
