/*
 * Stores a named, per-tenant schedule whose alert configurations and schedule settings are kept as
 * serialized text, together with its current execution state.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Auditing;
using Abp.Domain.Entities.Auditing;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Commons;

namespace Peltafen.Compliance.Alerts.Parametrization
{
    /// <summary>
    /// Names are unique within each tenant through the Name plus TenantId index.
    /// </summary>
    [Table("RuleScheduleConfiguration", Schema = "Alerts")]
    [Index(nameof(Name), nameof(TenantId), IsUnique = true, Name = "UK_RuleScheduleConfiguration")]
    public class RuleScheduleConfiguration : FullAuditedEntity<long>
    {
        #region Declaracion de propiedades publicas

        /// <summary>
        /// The three execution-state properties carry DisableAuditing, so changes to them are left
        /// out of ABP auditing while the other fields stay audited.
        /// </summary>
        [DisableAuditing]
        public bool IsRunning { get; set; }

        [MaxLength(128)]
        [DisableAuditing]
        public string LastExecutionId { get; set; }

        [DisableAuditing]
        public DateTime? LastExecutionUtc { get; set; }

        [Required]
        [MaxLength(50)]
        public string Name { get; set; }

        [Required]
        public int TenantId { get; set; }

        [Required]
        public string SerializedAlertConfigurations { get; set; }

        public string SerializedScheduleConfiguration { get; set; }

        #endregion
    }
}
