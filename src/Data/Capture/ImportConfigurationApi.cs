/*
 * Stores a tenant's named import setup for a repository without file, origin, schedule or preview
 * data. It holds only the serialized import settings and a validity flag with an optional reason.
 */
using Abp.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.Data.Capture
{
    [Table("ImportConfigurationApi", Schema = "Data")]
    [Index(nameof(Name), nameof(TenantId), IsUnique = true, Name = "UK_ImportConfigurationApi_Name_TenantId")]
    public class ImportConfigurationApi : Entity<long>
    {
        [Required]
        public int TenantId { get; set; }

        [Required]
        [MaxLength(50)]
        public string Name { get; set; }

        [Required]
        [MaxLength(256)]
        public string RepositoryName { get; set; }

        [Required]
        public string SerializedImportConfiguration { get; set; }

        [Required]
        public bool IsValid { get; set; }

        public string InvalidationReason { get; set; }
    }
}
