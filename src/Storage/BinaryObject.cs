/*
 * Keeps a byte payload with an optional description and expiry date; through ABP's IMayHaveTenant,
 * TenantId may stay null for objects owned by the host.
 */
using System;
using Abp.Domain.Entities;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.Storage
{
    [Table("AppBinaryObjects")]
    public class BinaryObject : Entity<Guid>, IMayHaveTenant
    {
        public virtual int? TenantId { get; set; }

        public virtual string Description { get; set; }

        [Required]
        public virtual byte[] Bytes { get; set; }
        public virtual DateTime? ExpireDate { get; set; }
    }
}
