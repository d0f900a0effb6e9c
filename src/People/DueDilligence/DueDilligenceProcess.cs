/*
 * Persists a tenant-scoped due diligence process in the People schema. It holds an origin kind,
 * the current state, an optional expiry for that state and the steps recorded against the process.
 */
using System;
using Abp.Domain.Entities.Auditing;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.People.DueDilligence
{
    [Table("DueDilligenceProcess", Schema = "People")]
    public class DueDilligenceProcess : AuditedEntity<long>
    {
        [Required]
        public virtual int TenantId { get; set; }

        [Required]
        [MaxLength(50)]
        public string OriginKind { get; set; }

        /// <summary>
        /// The enum is stored as its member name in an nvarchar(32) column, so renaming a member
        /// breaks existing rows.
        /// </summary>
        [Required]
        [Column(TypeName = "nvarchar(32)")]
        public DueDilligenceProcessState CurrentState { get; set; }

        public DateTime? CurrentStateExpiration { get; set; }

        public ICollection<DueDilligenceProcessStep> Steps { get; set; }
    }
}
