/*
 * Fully audited, versioned KYC entry for a customer with an expiration date, optional comments and
 * a required link to stored binary content.
 */
using Abp.Domain.Entities.Auditing;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Parameterization.Geo;
using Peltafen.Compliance.Storage;

namespace Peltafen.Compliance.People.Customers
{
    [Table("CustomerKyc", Schema = "People")]
    public class CustomerKyc : FullAuditedEntity<long>
    {
        /// <summary>
        /// TenantId is a plain column here: the class does not implement IMustHaveTenant, so ABP
        /// neither filters queries by it nor fills it automatically.
        /// </summary>
        [Required]
        public int TenantId {  get; set; }
        [Required]
        public long CustomerId { get; set; }
        [Required]
        public int Version { get; set; }
        [Required]
        public DateTime Expiration { get; set; }
        public string Comments {  get; set; }
        [Required]
        public Guid BinaryObjectId { get; set;}
        
        public BinaryObject BinaryObject{ get; set;}
    }
}
