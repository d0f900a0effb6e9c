/*
 * Defines a per-tenant lookup of identification kinds that Person.IdentificationTypeId points to.
 * A unique index on Name and TenantId bars duplicate names within a tenant, and soft-deleted rows
 * count toward it.
 */
using Abp.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.People
{
    [Table("IdentificationType", Schema = "People")]
    [Index("Name", "TenantId", IsUnique = true, Name = "UK_IdentificationType_1")]
    public class IdentificationType : Entity<long>, ISoftDelete
    {
        [Required]
        [MaxLength(32)]
        public virtual string Name { get; set; }

        public virtual bool IsDeleted { get; set; }

        [Required]
        public virtual int TenantId { get; set; }
    }
}
