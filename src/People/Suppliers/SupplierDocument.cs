/*
 * Tracks one document expected from a supplier: its type, its state stored as text, a description,
 * a promised date, a validity window and an optional stored binary with its Almacenamiento value.
 */
using System;
using Abp.Domain.Entities.Auditing;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Storage;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.People.Suppliers
{
    [Table("SupplierDocument", Schema = "People")]
    public class SupplierDocument : FullAuditedEntity<long>
    {
        [Required]
        public int TenantId { get; set; }

        [Required]
        public long SupplierId { get; set; }

        [Required]
        public long DocumentTypeId { get; set; }

        /// <summary>
        /// Stored as the enum member name in nvarchar(24), so member names must fit within 24
        /// characters.
        /// </summary>
        [Required]
        [Column(TypeName = "nvarchar(24)")]
        public DocumentState Estado { get; set; }

        [Required]
        [MaxLength(100)]
        public string Description { get; set; }
        public DateTime? FechaPrometida { get; set; }
        /// <summary>
        /// Both bounds are optional and no ordering between them is enforced here.
        /// </summary>
        public DateTime? VigenciaDesde { get; set; }
        public DateTime? VigenciaHasta { get; set; }

        [MaxLength(100)]
        public string Almacenamiento { get; set; }

        /// <summary>
        /// Nullable, so a document row can exist before any binary is attached.
        /// </summary>
        public Guid? BinaryObjectId { get; set; }

        public Supplier Supplier { get; set; }
        public Descriptive DocumentType { get; set; }
        public BinaryObject BinaryObject { get; set; }
    }
}
