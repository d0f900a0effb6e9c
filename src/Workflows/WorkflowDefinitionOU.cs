/*
 * Links a workflow definition to an organization unit in Workflows.WorkflowDefinitionOU. The
 * unique index allows each pair only once.
 */
using Abp.Domain.Entities.Auditing;
using Abp.Organizations;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Peltafen.Compliance;

namespace Peltafen.Compliance.Workflows
{
    [Table("WorkflowDefinitionOU", Schema = "Workflows")]
    [Index(nameof(WorkflowId), nameof(OrganizationUnitId), IsUnique = true, Name = "UK_WorkflowDefinitionOU")]
    public class WorkflowDefinitionOU : AuditedEntity<string>
    {
        [Required, MaxLength(50)]
        public string WorkflowId { get; set; }
        [Required]
        public long OrganizationUnitId { get; set; }
        [Required]
        public int TenantId { get; set; }

        /// <summary>
        /// Pairs with OrganizationUnitId by name, so it loads the linked unit.
        /// </summary>
        public OrganizationUnit OrganizationUnit { get; set; }
    }
}
