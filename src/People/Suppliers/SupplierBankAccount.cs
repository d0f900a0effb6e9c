using Abp.Authorization.Users;
using Abp.Domain.Entities.Auditing;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.People.Suppliers
{
    /// <summary>
    /// Bank accounts a supplier can be paid to; a supplier may hold several.
    /// </summary>
    [Table("SupplierBankAccount", Schema = "People")]
    public class SupplierBankAccount : FullAuditedEntity<long>
    {
        /// <summary>
        /// Repeated here so tenant filtering works without joining the supplier.
        /// </summary>
        [Required]
        public int TenantId { get; set; }
        /// <summary>
        /// Supplier (longs are used by default for keys).
        /// </summary>
        [Required]
        public long SupplierId { get; set; }

        /// <summary>
        /// Name.
        /// </summary>
        [Required]
        [MaxLength(128)]
        public string Name { get; set; }

        /// <summary>
        /// Cbu.
        /// </summary>
        [Required]
        [MaxLength(128)]
        public string Cbu { get; set; }

        /// <summary>
        /// Alias.
        /// </summary>
        [MaxLength(128)]
        public string Alias { get; set; }

        /// <summary>
        /// Moneda
        /// </summary>
        [MaxLength(30)]
        public string Moneda { get; set; }

        /// <summary>
        /// Indica si la cuenta bancaria es preferida, solo una por proveedor
        /// </summary>
        public bool IsPrefered { get; set; }

        /// <summary>
        /// Navigation loads only on include; SupplierId is the value persisted.
        /// </summary>
        public Supplier Supplier { get; set; }
    }
}
