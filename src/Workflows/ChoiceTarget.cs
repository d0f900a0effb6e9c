/*
 * Links a choice to a step it can lead to, stored in Workflows.ChoiceTarget. The unique index
 * allows each target step once per choice, while one choice may have several targets.
 */
using Abp.Domain.Entities.Auditing;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Peltafen.Compliance;

namespace Peltafen.Compliance.Workflows
{
    [Table("ChoiceTarget", Schema = "Workflows")]
    [Index(nameof(ChoiceId), nameof(TargetStepId), IsUnique = true, Name = "UK_ChoiceTarget")]
    public class ChoiceTarget : AuditedEntity<string>
    {
        [Required, MaxLength(50)]
        public string ChoiceId { get; set; }
        [Required, MaxLength(50)]
        public string TargetStepId { get; set; }
        [Required]
        public int TenantId { get; set; }
    }
}
