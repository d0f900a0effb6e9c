/*
 * Holds one versioned due diligence record for a supplier. It has an optional link to a
 * DueDilligenceProcess, an optional result stored as text, an expiration, comments and a required
 * binary object.
 */
using System;
using Abp.Domain.Entities.Auditing;
using Peltafen.Compliance.People.DueDilligence;
using Peltafen.Compliance.Storage;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.People.Suppliers
{
    [Table("SupplierDueDilligenceProcess", Schema = "People")]
    public class SupplierDueDilligenceProcess : FullAuditedEntity<long>
    {
        [Required]
        public int TenantId { get; set; }

        [Required]
        public long SupplierId { get; set; }

        [Required]
        public int Version { get; set; }

        public long? DueDilligenceProcessId { get; set; }

        /// <summary>
        /// Null means no result has been stored; otherwise the enum name is kept in nvarchar(24).
        /// </summary>
        [Column(TypeName = "nvarchar(24)")]
        public DueDilligenceProcessResult? DueDilligenceProcessResult { get; set; }

        public DateTime? Expiration { get; set; }

        public string Comments { get; set; }

        /// <summary>
        /// A non-nullable Guid, so every record must reference a binary object.
        /// </summary>
        [Required]
        public Guid BinaryObjectId { get; set; }

        public BinaryObject BinaryObject { get; set; }
    }
}
