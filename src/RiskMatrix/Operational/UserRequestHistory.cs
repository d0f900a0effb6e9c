/*
 * Stores a row naming a service and a method against a matrix and a person, with optional customer
 * and supplier ids. It has creation auditing only, so it has no modification or soft-delete fields
 * and no navigation properties.
 */
using Abp.Domain.Entities.Auditing;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.RiskMatrix.Operational
{
    [Table("UserRequestHistory", Schema = "RM")]
    public class UserRequestHistory : CreationAuditedEntity<long>
    {
        [Required]
        public int TenantId { get; set; }

        [Required]
        public long MatrixId { get; set; }

        [Required]
        public long PersonId { get; set; }

        public long? CustomerId { get; set; }

        public long? SupplierId { get; set; }

        [MaxLength(256)]
        public string MethodName { get; set; }

        [MaxLength(256)]
        public string ServiceName { get; set; }
    }
}
