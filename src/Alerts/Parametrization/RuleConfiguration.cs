/*
 * Defines a tenant's alert rule: its rules serialized as text, the workflow it starts and how
 * persons are mapped and skipped, plus risk level, expiry days and approval data. Auditing and
 * soft deletion come from the ABP full-audited base.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;
using Abp.Extensions;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Workflows;

namespace Peltafen.Compliance.Alerts.Parametrization
{
    /// <summary>
    /// Name must be unique within a tenant, because the index pairs Name with TenantId.
    /// </summary>
    [Table("RuleConfiguration", Schema = "Alerts")]
    [Index(nameof(Name), nameof(TenantId), IsUnique = true, Name = "UK_RuleConfiguration")]
    public class RuleConfiguration : FullAuditedEntity<long>
    {
        #region Declaracion de propiedades publicas

        [Required]
        [MaxLength(50)]
        public string Name { get; set; }

        [Required]
        public int TenantId { get; set; }

        [Required]
        [MaxLength(50)]
        public string WorkflowId { get; set; }

        /// <summary>
        /// Both enums below are given nvarchar(32) columns, so their stored form must fit in 32
        /// characters.
        /// </summary>
        [Required]
        [Column(TypeName = "nvarchar(32)")]
        public WorkflowMappingMode WorkflowMappingMode { get; set; }

        [Required]
        [Column(TypeName = "nvarchar(32)")]
        public PersonSkipOption PersonSkipOption { get; set; }

        /// <summary>
        /// Flag para indicar si se agrupan las personas en un mismo expediente o si por el contrario
        /// se crea un expediente por persona.
        /// </summary>
        [Required]
        public bool GroupPersonInCases { get; set; }

        public int? DaysToExpiration { get; set; }

        /// <summary>
        /// Range(0, 5) is checked by data-annotation validation and is inclusive, so 0 and 5 pass
        /// while 6 fails.
        /// </summary>
        [Required]
        [Range(0, 5)]
        public int RiskLevel { get; set; }

        public string Documentation { get; set; }

        [Required]
        public string SerializedRuleSet { get; set; }

        public string SerializedAuditoriaIncumplimiento { get; set; }

        [Required]
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Approval date and approving user stay null until set, and ApprovedByUser is the
        /// navigation matched to ApprovedByUserId.
        /// </summary>
        public DateTime? ApprovedOnUtc { get; set; }

        public long? ApprovedByUserId { get; set; }

        public WorkflowDefinition Workflow { get; set; }

        public User ApprovedByUser { get; set; }

        #endregion
    }
}
