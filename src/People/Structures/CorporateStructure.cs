/*
 * Stores one link in a legal person's ownership or control structure, tying PersonaJuridicaId to
 * RelatedPersonId and classifying the link through TipoNominaId and optional type ids. It also
 * holds share and quota counts, percentages and declaration flags, and FullAuditedEntity adds soft
 * deletion and audit fields.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;

using Peltafen.Compliance.Commons;

namespace Peltafen.Compliance.People.Structures
{
    [Table("CorporateStructure", Schema = "People")]
    public class CorporateStructure : FullAuditedEntity<long>
    {
        [Required]
        public int TenantId { get; set; }
        
        [Required]
        public long PersonaJuridicaId { get; set; }
        
        [Required]
        public long RelatedPersonId { get; set; }
        
        /// <summary>
        /// Optional, so a row can exist without any parent.
        /// </summary>
        public long? ParentId { get; set; }
        
        [Required]
        public long TipoNominaId { get; set; }
        
        public int? CantidadCuotas { get; set; }
        
        public int? CantidadAcciones { get; set; }
        
        /// <summary>
        /// The three percentage fields declare no range or precision here, so no bounds are checked
        /// at the model level.
        /// </summary>
        public decimal? PorcentajeAcciones { get; set; }

        public decimal? PorcentajeCapital { get; set; }

        public decimal? PorcentajeVotos { get; set; }
        
        public long? TipoPersonaControlanteId { get; set; }
        
        public long? TipoSociedadId { get; set; }

        public long? TipoSocioId { get; set; }

        public long? TipoRelacionId { get; set; }

        /// <summary>
        /// Nullable flags keep three answers apart: true, false, or null when no declaration was
        /// recorded.
        /// </summary>
        public bool? DeclaracionFacta { get; set; }
        
        public bool? DeclaracionSsoo { get; set; }
        
        public bool? DeclaracionCrs { get; set; }
        
        public bool? DeclaracionPep { get; set; }
        
        /// <summary>
        /// Values longer than 128 characters fail validation.
        /// </summary>
        [MaxLength(128)]
        public string LugarEstablecimiento { get; set; }
        
        public bool? CotizaEnBolsa { get; set; }
        
        public bool? ResidenciaDistintasJurisdicciones { get; set; }
        
        public string Comentarios { get; set; }
        
        /// <summary>
        /// Both navigations target Person and pair with PersonaJuridicaId and RelatedPersonId by
        /// name convention.
        /// </summary>
        public Person PersonaJuridica { get; set; }
        public Person RelatedPerson { get; set; }
        public Descriptive TipoNomina { get; set; }
    }
}
