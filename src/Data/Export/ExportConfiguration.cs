/*
 * Stores a tenant's named export setup of one configuration type as serialized text.
 */
using Abp.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.Data.Export
{
    [Table("ExportConfiguration", Schema = "Data")]
    [Index(nameof(Name), nameof(ExportConfigurationType), nameof(TenantId), IsUnique = true, Name = "UK_ExportConfiguration_1")]
    public class ExportConfiguration : Entity<long>
    {
        [Required]
        [MaxLength(50)]
        public string Name { get; set; }

        [Required]
        [MaxLength(128)]
        public string ExportConfigurationType { get; set; }

        public int TenantId { get; set; }

        [Required]
        public string SerializedExportConfiguration { get; set; }
    }
}
