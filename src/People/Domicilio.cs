using Abp.Domain.Entities.Auditing;
using Abp.Authorization.Users;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.MultiTenancy;
using Peltafen.Compliance.Commons;

namespace Peltafen.Compliance.People
{
    /// <summary>
    /// Address of a person; a person can hold several, collected in Person.Addresses through
    /// PersonId.
    /// </summary>
    [Table("Domicilio", Schema = "People")]
    public class Domicilio : FullAuditedEntity<long>
    {
        /// <summary>
        /// PersonId (longs are used by default for keys).
        /// </summary>
        [Required]
        public long PersonId { get; set; }

        /// <summary>
        /// Calle.
        /// </summary>
        [Required]
        [MaxLength(100)]
        public string Calle { get; set; }

        /// <summary>
        /// CalleNumero
        /// </summary>
        [Required]
        [MaxLength(10)]
        public string CalleNumero { get; set; }

        /// <summary>
        /// Piso
        /// </summary>
        [MaxLength(10)]
        public string Piso { get; set; }

        /// <summary>
        /// Departamento
        /// </summary>
        [MaxLength(10)]
        public string Departamento { get; set; }

        /// <summary>
        /// CodigoPostal
        /// </summary>
        [Required]
        [MaxLength(10)]
        public string CodigoPostal { get; set; }

        /// <summary>
        /// PaisId
        /// </summary>
        public long? PaisId { get; set; }

        /// <summary>
        /// ProvinciaId.
        /// </summary>
        public long? ProvinciaId { get; set; }

        /// <summary>
        /// Localidad
        /// </summary>
        [MaxLength(100)]
        public string Localidad { get; set; }

        /// <summary>
        /// Telefono
        /// </summary>
        [MaxLength(50)]
        public string Telefono { get; set; }

        /// <summary>
        /// Direccion Principal
        /// </summary>
        public bool Principal { get; set; }

        /// <summary>
        /// Tipo de Domicilio
        /// </summary>
        
        [Required]

        [Column(TypeName = "nvarchar(16)")]

        public DomicilioType Tipo { get; set; }
        
        /// <summary>
        /// Required on a non-nullable int only rejects a missing value on binding; an unset level
        /// is stored as zero.
        /// </summary>
        [Required]

        public int RiskLevel { get; set; }
                
        /// <summary>
        /// Plain flag with no default other than false, so addresses created without it never count
        /// as triple-border.
        /// </summary>
        public bool TripleFrontera { get; set; }

        /// <summary>
        /// NIF.
        /// </summary>
        [MaxLength(100)]
        public string NIF { get; set; }

        /// <summary>
        /// NIFReference.
        /// </summary>
        [MaxLength(100)]
        public string NIFReference { get; set; }

        /// <summary>
        /// Carried on the row itself so tenant filtering does not need to join through Person.
        /// </summary>
        [Required]
        public int TenantId { get; set; }

        /// <summary>
        /// Navigation properties are filled only when the query includes them; otherwise they stay
        /// null even when the ids are set.
        /// </summary>
        public Person Person { get; set; }

        public Pais Pais { get; set; }

        public Provincia Provincia { get; set; }
    }
}
