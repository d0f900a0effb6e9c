/*
 * Maps a company branch to Commons.Sucursal, tied to its Empresa through EmpresaId. Name is unique
 * per company and tenant, deleted rows included. The address ids are optional and point to
 * Country, State and City from Parameterization.Geo, not to Pais and Provincia from Commons.
 * Street, number and zip code are length-limited free text.
 */
using Abp.Domain.Entities;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Peltafen.Compliance.Parameterization.Geo;

namespace Peltafen.Compliance.Commons
{
    [Table("Sucursal", Schema = "Commons")]
    [Microsoft.EntityFrameworkCore.Index(nameof(Name), nameof(EmpresaId), nameof(TenantId), IsUnique = true, Name = "UK_Sucursal_1")]
    public class Sucursal : Entity, ISoftDelete
    {
        [Required]
        public int TenantId { get; set; }

        // FK
        [Required]
        public int EmpresaId { get; set; }

        [Required]
        [MaxLength(128)]
        public string Name { get; set; }

        [Required]
        public bool Headquarter { get; set; }

        public long? CountryId { get; set; }

        public long? StateId { get; set; }

        public long? CityId { get; set; }

        [MaxLength(100)]
        public string Street { get; set; }

        [MaxLength(10)]
        public string StreetNo { get; set; }

        [MaxLength(10)]
        public string ZipCode { get; set; }

        public bool IsDeleted { get; set; }

        public Empresa Empresa { get; set; }

        public Country Country { get; set; }

        public State State { get; set; }

        public City City { get; set; }
    }
}
