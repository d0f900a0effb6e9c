/*
 * Maps a province of a country to Commons.Provincia, linked through PaisId and the Pais
 * navigation. Its Name is unique per country and tenant, so equal names may exist under different
 * countries. RiskLevel is validated to the range 0 to 5.
 */
using Abp.Domain.Entities;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.Commons
{
    [Table("Provincia", Schema = "Commons")]
    [Microsoft.EntityFrameworkCore.Index(nameof(Name), nameof(PaisId), nameof(TenantId), IsUnique = true, Name = "UK_Provincia_Name_PaisId_TenantId")]
    public class Provincia : Entity<long>, ISoftDelete
    {
        [Required]
        public int TenantId { get; set; }

        [Required]
        public long PaisId { get; set; }

        [Required]
        [MaxLength(128)]
        public string Name { get; set; }

        [Required]
        [Range(0, 5)]
        public int RiskLevel { get; set; }

        public bool IsDeleted { get; set; }

        public Pais Pais { get; set; }
    }
}
