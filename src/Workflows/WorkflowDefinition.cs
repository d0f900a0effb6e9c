/*
 * Maps a named workflow definition to Workflows.WorkflowDefinition. The unique index allows each
 * name only once per tenant.
 */
using Abp.Domain.Entities.Auditing;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Peltafen.Compliance;

namespace Peltafen.Compliance.Workflows
{
    [Table("WorkflowDefinition", Schema = "Workflows")]
    [Index(nameof(Name), nameof(TenantId), IsUnique = true, Name = "UK_WorkflowDefinition")]
    public class WorkflowDefinition : AuditedEntity<string>
    {
        [Required, MaxLength(50)]
        public string Name { get; set; }
        [Required, Column(TypeName = "nvarchar(24)")]
        public DefinitionState State { get; set; }
        /// <summary>
        /// An optional step id kept as plain text, with no navigation property to load the step.
        /// </summary>
        [MaxLength(50)]
        public string InitialStepId { get; set; }
        [Required]
        public int TenantId { get; set; }
    }
}
