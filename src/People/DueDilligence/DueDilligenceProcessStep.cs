/*
 * Records one state transition of a due diligence process, linked through DueDilligenceProcessId,
 * with an optional comment. The base class adds only creation audit fields, with no modification
 * or deletion audit.
 */
using Abp.Domain.Entities.Auditing;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.People.DueDilligence
{
    [Table("DueDilligenceProcessStep", Schema = "People")]
    public class DueDilligenceProcessStep : CreationAuditedEntity<long>
    {
        [Required]
        public int TenantId { get; set; }

        [Required]
        public long DueDilligenceProcessId { get; set; }

        /// <summary>
        /// PrevState and NextState are both stored as enum names in nvarchar(32) columns.
        /// </summary>
        [Required]
        [Column(TypeName = "nvarchar(32)")]
        public DueDilligenceProcessState PrevState { get; set; }

        [Required]
        [Column(TypeName = "nvarchar(32)")]
        public DueDilligenceProcessState NextState { get; set; }

        public string Comment { get; set; }
    }
}
