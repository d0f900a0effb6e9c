/*
 * Maps a workflow step to Workflows.Step. It holds its workflow id, name, OUTratamientoId,
 * optional DaysToExpiration, CanBePosponed flag, procedure text, assign option and job priority.
 */
using Abp.Domain.Entities.Auditing;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Peltafen.Compliance;

namespace Peltafen.Compliance.Workflows
{
    [Table("Step", Schema = "Workflows")]
    public class Step : AuditedEntity<string>
    {
        [Required, MaxLength(50)]
        public string WorkflowId { get; set; }
        [Required, MaxLength(50)]
        public string Name { get; set; }
        [Required]
        public long OUTratamientoId { get; set; }
        /// <summary>
        /// Null means the step sets no number of days.
        /// </summary>
        public int? DaysToExpiration { get; set; }
        [Required]
        public bool CanBePosponed { get; set; }
        public string Procedure { get; set; }
        /// <summary>
        /// AssignOption allows 24 characters and JobPriority 12.
        /// </summary>
        [Required, Column(TypeName = "nvarchar(24)")]
        public JobAssignOption AssignOption { get; set; }
        [Required, Column(TypeName = "nvarchar(12)")]
        public JobPriority JobPriority { get; set; }
        [Required]
        public int TenantId { get; set; }
    }
}
