/*
 * Tenant-owned, fully audited record of one document tied to a customer, holding its type, state,
 * description, optional promised date, validity window and an optional link to stored binary
 * content.
 */
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Storage;

namespace Peltafen.Compliance.People.Customers
{
    [Table("CustomerDocument", Schema = "People")]
    public class CustomerDocument : FullAuditedEntity<long>, IMustHaveTenant
    {
        [Required]
        public long CustomerId { get; set; }
        [Required]
        public long DocumentTypeId { get; set; }
        [Required]
        [Column(TypeName = "nvarchar(24)")]
        public DocumentState Estado { get; set; }
        [Required]
        [MaxLength(100)]
        public string Description { get; set; }
        /// <summary>
        /// The promised date and both validity bounds are optional, and this class sets no rule
        /// between VigenciaDesde and VigenciaHasta.
        /// </summary>
        public DateTime? FechaPrometida { get; set; }
        public DateTime? VigenciaDesde { get; set; }
        public DateTime? VigenciaHasta { get; set; }
        [MaxLength(100)]
        public string Almacenamiento { get; set; }
        /// <summary>
        /// Nullable, so a document row can exist with no stored binary attached.
        /// </summary>
        public Guid? BinaryObjectId { get; set; }
        [Required]
        public int TenantId { get; set; }

        public Customer Customer { get; set; }
        public Descriptive DocumentType { get; set; }
        public BinaryObject BinaryObject { get; set; }
    }
}
