/*
 * Stores discussion content tied to a workflow instance and a job in Workflows.Discussion. Unlike
 * the audited workflow tables, it keeps no creation or change audit fields.
 */
using Abp.Domain.Entities;
using Peltafen.Compliance;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.Workflows
{
    [Table("Discussion", Schema = "Workflows")]
    public class Discussion : Entity<string>
    {
        [Required, MaxLength(50)]
        public string InstanceId { get; set; }
        [ Required, MaxLength(50)]
        public string JobId { get; set; }
        /// <summary>
        /// Required, but with no length limit.
        /// </summary>
        [Required]
        public string Content { get; set; }
        [Required]
        public int TenantId { get; set; }
    }
}
