/*
 * Stores one tenant's named import setup for a repository: its origin kind, an optional source
 * file, serialized import and schedule settings, preview data, and a validity flag with an
 * optional reason.
 */
using Abp.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.Data.Capture
{
    [Table("ImportConfiguration", Schema = "Data")]
    [Index(nameof(Name), nameof(TenantId), IsUnique = true, Name = "UK_ImportConfiguration_1")]
    public class ImportConfiguration : Entity<long>
    {
        public int TenantId { get; set; }

        [Required]
        [MaxLength(50)]
        public string Name { get; set; }

        [Required]
        [MaxLength(256)]
        public string RepositoryName { get; set; }

        [MaxLength(260)]
        public string SourceFileName { get; set; }

        [Required]
        [Column(TypeName = "nvarchar(24)")]
        public OriginKind OriginKind { get; set; }
        
        [Required]
        public string SerializedImportConfiguration { get; set; }

        public string SerializedScheduleConfiguration { get; set; }

        public string PreviewData { get; set; }

        [Required]
        public bool IsValid { get; set; }

        public string InvalidationReason { get; set; }
    }
}
