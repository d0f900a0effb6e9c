/*
 * Holds the settings of a named batch of risk assessments for one tenant: the matrix to apply, the
 * segment name, two boolean options and an optional serialized schedule.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;
using Abp.Extensions;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;

namespace Peltafen.Compliance.RiskMatrix.Parametrization
{
    [Table( "RiskAssessmentBatchConfig", Schema = "RM" )]
    [Index( nameof(Name), nameof(TenantId), IsUnique = true, Name = "UK_RiskAssessmentBatchConfig" )]
    public class RiskAssessmentBatchConfig : FullAuditedEntity<long>
    {
        [Required]
        [MaxLength(50)]
        public string Name { get; set; }

        [Required]
        public int TenantId { get; set; }

        /// <summary>
        /// Paired with the Matrix navigation by EF Core's navigation-name-plus-Id convention.
        /// </summary>
        [Required]
        public long MatrixId { get; set; }

        [Required]
        [MaxLength(128)]
        public string SegmentName { get; set; }

        [Required]
        public bool ModifiedEntitiesOnly { get; set; }

        [Required]
        public bool NotRegisterIfEqualsToLast { get; set; }

        public string SerializedScheduleConfiguration { get; set; }

        public MatrixConfiguration Matrix { get; set; }

    }
}
