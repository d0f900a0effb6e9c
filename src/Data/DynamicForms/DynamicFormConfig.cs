/*
 * Holds a tenant's versioned, serialized form configuration for a named entity, with the creation,
 * modification and soft-deletion auditing that FullAuditedEntity adds.
 */
using Abp.Domain.Entities.Auditing;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.Data.DynamicForms
{
    [Table("DynamicFormConfig", Schema = "Data")]
    public class DynamicFormConfig : FullAuditedEntity<long>
    {
        [Required]
        public int TenantId { get; set; }
        [Required]
        [MaxLength(256)]
        public string EntityName { get; set; }
        [Required]
        public int Version { get; set; }
        [Required]
        public bool IsInUse { get; set; }
        [Required]
        public string SerializedConfiguration { get; set; }
    }
}
