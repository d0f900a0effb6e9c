/*
 * Stores a named matrix definition for one tenant: the target entity kind, a SetEntityIGR flag,
 * four risk level values each limited to 0–100, optional documentation text and the required
 * concepts kept as one serialized string.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;
using Abp.Extensions;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;

namespace Peltafen.Compliance.RiskMatrix.Parametrization
{
    [Table("MatrixConfiguration", Schema = "RM")]
    [Index(nameof(Name), nameof(TenantId), IsUnique = true, Name = "UK_MatrixConfiguration" )]
    public class MatrixConfiguration : FullAuditedEntity<long>
    {
        [Required]
        [MaxLength(100)]
        public string Name { get; set; }

        [Required]
        public int TenantId { get; set; }

        [Required]
        [Column( TypeName = "nvarchar(16)" )]
        public MatrixTargetEntity TargetEntity { get; set; }

        [Required]
        public bool SetEntityIGR { get; set; }

        [Required]
        [Range( 0, 100 )]
        public int RiskLevel1 { get; set; }
        
        [Required]
        [Range( 0, 100 )]
        public int RiskLevel2 { get; set; }

        [Required]
        [Range( 0, 100 )]
        public int RiskLevel3 { get; set; }

        [Required]
        [Range( 0, 100 )]
        public int RiskLevel4 { get; set; }

        public string Documentation { get; set; }

        [Required]
        public string SerializedConcepts { get; set; }
    }
}
