/*
 * Maps a string-keyed row in Commons.Numerator that keeps a long LastValue for a tenant, with no
 * soft-delete flag.
 */
using Abp.Domain.Entities;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.Commons
{
    [Table("Numerator", Schema = "Commons")]
    public class Numerator : Entity<string>
    {
        [Required]
        public int TenantId { get; set; }

        [Required]
        public long LastValue { get; set; }
    }
}
