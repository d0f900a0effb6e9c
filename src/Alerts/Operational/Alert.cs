/*
 * Defines the persisted alert record in the Alerts schema: per-tenant identity, origin rule and
 * title, the person concerned, creation and treatment data, organisational scope and closure
 * flags. Foreign-key ids sit beside navigation properties, which EF Core pairs by name (RuleId
 * with Rule, CreatedByUserId with CreatedByUser, and so on), so either side can be set when
 * saving. SystemLogs exposes the related log rows as a collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Alerts.Parametrization;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.People;

namespace Peltafen.Compliance.Alerts.Operational
{
    /// <summary>
    /// The unique index covers AlertNo and TenantId together, so the same alert number may repeat
    /// across tenants but not within one, and inserting a duplicate pair fails at the database.
    /// </summary>
    [Table("Alert", Schema = "Alerts")]
    [Index(nameof(AlertNo), nameof(TenantId), IsUnique = true, Name = "UK_Alert")]
    public class Alert : Entity<long>
    {
        #region Declaracion de propiedades publicas

        /// <summary>
        /// NotMapped means Type is neither stored nor loaded, so an alert read from the database
        /// has it unset until code assigns it.
        /// </summary>
        [NotMapped]
        public AlertType Type { get; set; }

        [Required]
        public int TenantId { get; set; }

        [Required]
        public long AlertNo { get; set; }

        [MaxLength(24)]
        [Column(TypeName = "varchar(24)")]
        public string AlertTypeCode { get; set; }

        public long? RuleId { get; set; }

        public long? TitleId { get; set; }

        [Required]
        public long PersonId { get; set; }

        [Required]
        public DateTime CreatedOnUtc { get; set; }

        public long? CreatedByUserId { get; set; }

        [MaxLength(50)]
        public string WorkflowInstanceId { get; set; }

        public int? EmpresaOperacionId { get; set; }

        public int? SucursalOperacionId { get; set; }

        public int? EmpresaPersonaId { get; set; }

        public int? SucursalPersonaId { get; set; }

        public long? OficialCuentaUserId { get; set; }

        public DateTime? ExpirationDate { get; set; }
        public DateTime? TreatedOnUtc { get; set; }
        public long? TreatedByUserId { get; set; }

        [Required]
        public bool ForcedClosure { get; set; }

        [Required]
        public bool Noncompliance { get; set; }

        [Required]
        public bool NoncomplianceAlert { get; set; }
        public long? NoncomplianceAlertNo { get; set; }

        [Required]
        public bool DisableQualificationChange { get; set; }

        /// <summary>
        /// The enum is given an nvarchar(16) column, so its stored form must fit in 16 characters.
        /// </summary>
        [Required]
        [Column(TypeName = "nvarchar(16)")]
        public AlertQualification Qualification { get; set; }

        #endregion

        #region Declaracion de propiedades de navegacion

        public RuleConfiguration Rule { get; set; }

        public Descriptive Title { get; set; }

        public Person Person { get; set; }

        public User CreatedByUser { get; set; }

        public User OficialCuentaUser { get; set; }

        public User TreatedByUser { get; set; }

        public ICollection<AlertSystemLog> SystemLogs { get; set; }

        #endregion
    }


}
