/*
 * Tenant-owned customer record in People.Customer that extends a Person with identity, PEP,
 * fiscal, contact and risk data. FullAuditedEntity adds ABP creation, modification and deletion
 * auditing, so a delete sets IsDeleted instead of removing the row. IMustHaveTenant makes ABP
 * filter queries by the current tenant. Most profile fields are nullable key ids, each paired
 * further down with a navigation whose name is the id name minus Id, and EF Core pairs them by
 * that name.
 */
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Abp.MultiTenancy;
using Microsoft.EntityFrameworkCore;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Parameterization.Geo;
using Peltafen.Compliance.RiskMatrix.Operational;

namespace Peltafen.Compliance.People.Customers
{
    /// <summary>
    /// The unique index UK_Customer_1 allows one customer row per PersonId across all tenants, and
    /// a soft-deleted customer keeps holding its person because the index has no filter.
    /// </summary>
    [MultiTenancySide(MultiTenancySides.Tenant)]
    [Table("Customer", Schema = "People")]
    [Index(nameof(PersonId), IsUnique = true, Name = "UK_Customer_1")]
    public class Customer : FullAuditedEntity<long>, IMustHaveTenant
    {
        [Required]
        public long PersonId {  get; set; }
        /// <summary>
        /// Required on a value type adds no check, because zero is always present; outside a tenant
        /// session the tenant must be set explicitly.
        /// </summary>
        [Required]
        public int TenantId { get; set; }
        [MaxLength(150)]
        public string ApellidoMaterno { get; set; }
        [MaxLength(150)]
        public string ApellidoPaterno { get; set; }
        [MaxLength(150)]
        public string PrimerNombre { get; set; }
        [MaxLength(150)]
        public string SegundoNombre { get; set; }
        public DateTime? FechaNacimiento { get; set; }
        [MaxLength(50)]
        public string LugarNacimiento { get; set; }
        public long? NacionalidadId { get; set; }
        public long? SexoId { get; set; }
        /// <summary>
        /// Nullable, so an unanswered PEP question stays distinct from false; the PEP country,
        /// position and organism fields that follow are not required by the model even when this is
        /// true.
        /// </summary>
        public bool? EsPep { get; set; }
        public long? PepPaisId { get; set; }
        [MaxLength(100)]
        public string PepCargo { get; set; }
        [MaxLength(100)]
        public string PepOrganismo { get; set; }
        public long? EstadoCivilId { get; set; }
        public long? OcupacionId { get; set; }
        public long? CondicionLaboralId { get; set; }
        public DateTime? FechaConstitucionSociedad { get; set; }
        public DateTime? FechaInscripcion { get; set; }
        [MaxLength(20)]
        public string NumeroInscripcion { get; set; }
        public long? FormaJuridicaId { get; set; }

        [MaxLength(256)]
        public string Email1 { get; set; }
        [MaxLength(256)]
        public string Email2 { get; set; }
        [MaxLength(32)]
        public string Phone1 { get; set; }
        [MaxLength(32)]
        public string Phone2 { get; set; }
        public bool? EsSujetoObligado { get; set; }
        public long? TipoSujetoObligadoId { get; set; }
        public long? ActividadId { get; set; }
        public long? CondicionFiscalId { get; set; }
        public DateTime? FechaIngreso { get; set; }
        public long? OficialCuentaUserId { get; set; }
        public long? CanalOperacionId { get; set; }
        public long? PerfilInversorId { get; set; }
        public decimal? PerfilTransaccional { get; set; }
        public decimal? PerfilDocumental { get; set; }
        /// <summary>
        /// RiskAssessmentIgr and RiskAssessmentPonderacionTotal are separate columns on the
        /// customer row, set independently of the RiskAssessment link, and nothing in this class
        /// keeps them in step with it.
        /// </summary>
        public long? RiskAssessmentId { get; set; }
        public int? RiskAssessmentIgr { get; set; }
        public decimal? RiskAssessmentPonderacionTotal { get; set; }
        public RiskAssessment RiskAssessment { get; set; }
        public DateTime? VencimientoKYC { get; set; }
        /// <summary>
        /// Separate from the inherited LastModificationTime that ABP auditing fills; this value
        /// changes only when code assigns it.
        /// </summary>
        public DateTime? SystemLastModificationTime { get; set; }
        /// <summary>
        /// No MaxLength, so this column has no length cap; to this entity the content is an opaque
        /// string.
        /// </summary>
        public string SerializedDynFormData { get; set; }

        //Relations
        public Person Person {  get; set; }

        public Country Nacionalidad { get; set; }
        /// <summary>
        /// Several navigations share the Descriptive type, so each is told apart only by its own
        /// key: Sexo uses SexoId, EstadoCivil uses EstadoCivilId, FormaJuridica uses
        /// FormaJuridicaId, and so on.
        /// </summary>
        public Descriptive Sexo { get; set; }
        public Pais PepPais { get; set; }
        public Descriptive EstadoCivil { get; set; }
        public Descriptive Ocupacion { get; set; }
        public Descriptive CondicionLaboral { get; set; }
        public Descriptive FormaJuridica { get; set; }
        public Descriptive TipoSujetoObligado { get; set; }
        public Descriptive Actividad { get; set; }
        public Descriptive CondicionFiscal { get; set; }
        public User OficialCuentaUser { get; set; }
        public Descriptive CanalOperacion { get; set; }
        public Descriptive PerfilInversor { get; set; }
    }
}
