/*
 * Stores one concept's result inside a saved risk assessment: its Index position, Igr,
 * Ponderacion, evaluated value, optional Name, Weight and data set column, and whether
 * ResultIsDefault. AssessmentId and the Assessment navigation tie each row to its parent
 * RiskAssessment.
 */
using System;
using Abp.Domain.Entities.Auditing;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.RiskMatrix.Operational
{
    [Table("RiskAssessmentConcept", Schema = "RM")]
    public class RiskAssessmentConcept : CreationAuditedEntity<long>
    {
        public int? TenantId { get; set; }

        /// <summary>
        /// EF Core pairs this key with the Assessment navigation by the navigation-name-plus-Id
        /// convention.
        /// </summary>
        [Required]
        public long AssessmentId { get; set; }

        [Required]
        public int Index { get; set; }

        [Required]
        public int Igr { get; set; }

        [Required]
        public decimal Ponderacion { get; set; }

        [Required]
        public bool ResultIsDefault { get; set; }

        [MaxLength(512)]
        public string EvaluatedValue { get; set; }

        [MaxLength(256)]
        public string Name { get; set; }

        public int? Weight { get; set; }

        [MaxLength(256)]
        public string DataSetColumnName { get; set; }

        public RiskAssessment Assessment { get; set; }
    }
}
