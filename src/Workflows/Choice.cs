/*
 * Maps a named choice within a workflow step to the Workflows.Choice table. The unique index
 * allows each name only once per step.
 */
using Abp.Domain.Entities.Auditing;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Peltafen.Compliance;

namespace Peltafen.Compliance.Workflows
{
    [Table("Choice", Schema = "Workflows")]
    [Index(nameof(Name), nameof(StepId), IsUnique = true, Name = "UK_Choice")]
    public class Choice : AuditedEntity<string>
    {
        [Required, MaxLength(50)]
        public string StepId { get; set; }
        [Required, MaxLength(50)]
        public string Name { get; set; }
        [Required]
        public int TenantId { get; set; }
    }
}
