/*
 * Holds supplier data for a Person: personal and registration details, payment contacts, PEP and
 * obligated-subject flags, due-diligence state and an optional risk assessment. Lookup values for
 * activity, fiscal condition, legal form and obligated-subject type are stored as nullable ids
 * into Descriptive. Each of those ids has its own navigation property.
 */
using Abp.Authorization.Users;
using Abp.Domain.Entities.Auditing;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.People.DueDilligence;
using Peltafen.Compliance.RiskMatrix.Operational;

using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.People.Suppliers
{
    [Table("Supplier", Schema = "People")]
    public class Supplier : FullAuditedEntity<long>
    {
        [Required]
        public int TenantId { get; set; }
        /// <summary>
        /// Required link to the owning Person, which also reaches this record through its Supplier
        /// navigation.
        /// </summary>
        [Required]
        public long PersonId { get; set; }

        /// <summary>
        /// ApellidoMaterno.
        /// </summary>
        [MaxLength(150)]
        public string ApellidoMaterno { get; set; }

        /// <summary>
        /// ApellidoPaterno.
        /// </summary>
        [MaxLength(150)]
        public string ApellidoPaterno { get; set; }

        /// <summary>
        /// PrimerNombre.
        /// </summary>
        [MaxLength(150)]
        public string PrimerNombre { get; set; }

        /// <summary>
        /// SegundoNombre.
        /// </summary>
        [MaxLength(150)]
        public string SegundoNombre { get; set; }

        /// <summary>
        /// FechaConstitucionSociedad.
        /// </summary>
        public DateTime? FechaConstitucionSociedad { get; set; }

        /// <summary>
        /// FechaInscripcion.
        /// </summary>
        public DateTime? FechaInscripcion { get; set; }

        /// <summary>
        /// NumeroInscripcion.
        /// </summary>
        [MaxLength(20)]
        public string NumeroInscripcion { get; set; }

        /// <summary>
        /// FormaJuridicaId.
        /// </summary>
        public long? FormaJuridicaId { get; set; }

        /// <summary>
        /// ActividadId
        /// </summary>
        public long? ActividadId { get; set; }

        /// <summary>
        /// CondicionFiscalId.
        /// </summary>
        public long? CondicionFiscalId { get; set; }

        public DateTime? FechaIngreso { get; set; }

        #region Pago

        /// <summary>
        /// NombreContactoPagos.
        /// </summary>
        [MaxLength(256)]
        public string NombreContactoPagos { get; set; }

        /// <summary>
        /// TelefonoPagos.
        /// </summary>
        [MaxLength(256)]
        public string TelefonoPagos { get; set; }

        /// <summary>
        /// Correo electrónico de pagos.
        /// </summary>
        [MaxLength(256)]
        public string MailPagos { get; set; }

        #endregion

        #region PEP

        /// <summary>
        /// EsPep is a plain flag. Nothing here ties the Pep detail fields below to it, so they can
        /// be filled or empty whatever its value.
        /// </summary>
        public bool EsPep { get; set; }

        [MaxLength(128)]
        public string PepRelation { get; set; }

        [MaxLength(128)]
        public string PepTitularName { get; set; }

        [MaxLength(128)]
        public string PepPolitcalPosition { get; set; }

        [MaxLength(128)]
        public string PepOrganization { get; set; }
        public DateTime? PepStartPosition { get; set; }
        public DateTime? PepEndPosition { get; set; }

        #endregion

        #region Soje

        /// <summary>
        /// Nullable, so an unanswered question stays null instead of reading as false.
        /// </summary>
        public bool? EsSujetoObligado { get; set; }

        public long? TipoSujetoObligadoId { get; set; }

        #endregion

        #region Due Dilligence Process

        /// <summary>
        /// Stored in an nvarchar(24) column. Null means no result has been set.
        /// </summary>
        [Column(TypeName = "nvarchar(24)")]
        public DueDilligenceProcessResult? DueDilligenceProcessResult { get; set; }

        /// <summary>
        /// Both are plain ids with no navigation property, so loading a supplier brings in no
        /// related entity for them.
        /// </summary>
        public long? CurrentDueDilligenceProcessId { get; set; }
        public long? ExternalUserId { get; set; }

        #endregion


        #region Risk Assessment

        // Puede ser nula ya que la evaluacion de riesgo es realizada en forma externa al sistema

        public long? RiskAssessmentId { get; set; }

        /// <summary>
        /// Nullable, like RiskAssessmentId, so a supplier with no assessment carries no score or
        /// weighted total.
        /// </summary>
        public int? RiskAssessmentIgr { get; set; }

        public decimal? RiskAssessmentPonderacionTotal { get; set; }

        #endregion


        public RiskAssessment RiskAssessment { get; set; }

        /// <summary>
        /// Kept apart from the LastModificationTime that FullAuditedEntity supplies, and nothing in
        /// this class sets either of them.
        /// </summary>
        public DateTime? SystemLastModificationTime { get; set; } 

        /// <summary>
        /// Has no MaxLength, so no attribute limits the length of the serialized form data.
        /// </summary>
        public string SerializedDynFormData { get; set; }

        public Person Person { get; set; }

        /// <summary>
        /// These are four navigations to the same Descriptive type, matched in turn to ActividadId,
        /// CondicionFiscalId, TipoSujetoObligadoId and FormaJuridicaId.
        /// </summary>
        public Descriptive Actividad { get; set; }
        public Descriptive CondicionFiscal { get; set; }
        public Descriptive TipoSujetoObligado { get; set; }
        public Descriptive FormaJuridica { get; set; }
    }
}
