/*
 * Maps a tenant's company to Commons.Empresa, with its branches in Sucursales. The unique index on
 * Name and TenantId lets two tenants reuse a name. Because IsDeleted is not part of the index, a
 * soft-deleted company still holds its name within the same tenant.
 */
using Abp.Domain.Entities;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.Commons
{
    [Table("Empresa", Schema = "Commons")]
    [Microsoft.EntityFrameworkCore.Index(nameof(Name), nameof(TenantId), IsUnique = true, Name = "UK_Empresa_1")]
    public class Empresa : Entity, ISoftDelete
    {
        [Required]
        public int TenantId { get; set; }

        [Required]
        [MaxLength(128)]
        public string Name { get; set; }

        [MaxLength(10)]
        public string Code { get; set; }

        [MaxLength(50)]
        public string Identification { get; set; }

        public bool IsDeleted { get; set; }

        public ICollection<Sucursal> Sucursales { get; set; }
    }
}
