/*
 * Maps a tenant's country to Commons.Pais, with its provinces in Provincias. Name and the
 * two-letter Swift code are each unique per tenant, soft-deleted rows included. Validation checks
 * that RiskLevel lies between 0 and 5 inclusive. ParaisoFiscal and PaisNoColaborativoGAFI are
 * plain flags that default to false.
 */
using Abp.Domain.Entities;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.Commons
{
    [Table("Pais", Schema = "Commons")]
    [Microsoft.EntityFrameworkCore.Index(nameof(Name), nameof(TenantId), IsUnique = true, Name = "UK_Pais_Name_TenantId")]
    [Microsoft.EntityFrameworkCore.Index(nameof(Swift), nameof(TenantId), IsUnique = true, Name = "UK_Pais_Swift_TenantId")]
    public class Pais : Entity<long>, ISoftDelete
    {
        [Required]
        public int TenantId { get; set; }

        [Required]
        [MaxLength(128)]
        public string Name { get; set; }

        [Required]
        [MaxLength(2)]
        public string Swift { get; set; }

        [Required]
        [Range(0, 5)]
        public int RiskLevel { get; set; }

        public bool ParaisoFiscal { get; set; }

        public bool PaisNoColaborativoGAFI { get; set; }

        public bool IsDeleted { get; set; }

        public ICollection<Provincia> Provincias { get; set; }
    }
}
