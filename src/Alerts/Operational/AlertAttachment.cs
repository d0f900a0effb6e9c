/*
 * Records a file attached to an alert: AlertId names the alert and BinaryObjectId the stored
 * binary, which can be loaded through BinaryObject. The ABP full-audited base adds creation,
 * modification and soft-deletion tracking, and ExternalIdentifier holds an outside reference of up
 * to 128 characters.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Storage;

namespace Peltafen.Compliance.Alerts.Operational
{
    [Table("AlertAttachment", Schema = "Alerts")]
    public class AlertAttachment : FullAuditedEntity<long>
    {
        [Required]
        public int TenantId { get; set; }
        [Required]
        public long AlertId { get; set; }
        [Required]
        public Guid BinaryObjectId { get; set; }
        [Required]
        [MaxLength(256)]
        public string Description { get; set; }
        public string Notes { get; set; }
        [MaxLength(128)]
        public string ExternalIdentifier { get; set; }
        public BinaryObject BinaryObject { get; set; }
    }
}
