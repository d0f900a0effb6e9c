using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;

namespace Peltafen.Compliance.RiskMatrix.Operational
{
    /// <summary>
    /// One evaluation of a person against a matrix, forming a chain through the previous and next
    /// links.
    /// </summary>
    [Table( "RiskAssessment", Schema = "RM" )]
    public class RiskAssessment : CreationAuditedEntity<long>
    {
        [Required]
        public int TenantId { get; set; }

        /// <summary>
        /// Evaluated person
        /// </summary>
        [Required]
        public long PersonId { get; set; }
        
        /// <summary>
        /// Previous assessment by the same matrix
        /// </summary>
        public long? PrevAssessmentId { get; set; }

        /// <summary>
        /// Next assessment by the same matrix
        /// </summary>
        public long? NextAssessmentId { get; set; }

        /// <summary>
        /// Optional customer data.
        /// </summary>
        public long? CustomerId { get; set; }

        /// <summary>
        /// Optional supplier data.
        /// </summary>
        public long? SupplierId { get; set; }

        /// <summary>
        /// Resulting IGR
        /// </summary>
        [Required]
        public int Igr { get; set; }
        
        /// <summary>
        /// Resulting PonderacionTotal
        /// </summary>
        [Required]
        public decimal PonderacionTotal { get; set; }

        /// <summary>
        /// Matrix used for evaluation
        /// </summary>
        [Required]
        public long MatrixId { get; set; }
        
        /// <summary>
        /// The risk levels are copied from the matrix at evaluation time, so later edits to the
        /// matrix do not change past results.
        /// </summary>
        [Required]
        public int RiskLevel1 { get; set; }
        
        [Required]
        [Range(0, 100)]
        public int RiskLevel2 { get; set; }

        [Required]
        [Range(0, 100)]
        public int RiskLevel3 { get; set; }

        [Required]
        [Range(0, 100)]
        public int RiskLevel4 { get; set; }

        /// <summary>
        /// Links the assessment to a batch run's ExecutionId; null when it was not made by a batch.
        /// </summary>
        [MaxLength(128)]
        public string BatchExecutionId { get; set; }
        
        /// <summary>
        /// Both ends of the chain must be kept in step: when a new assessment is added, the old
        /// one's NextAssessmentId points to it.
        /// </summary>
        public RiskAssessment PrevAssessment { get; set; }

        public RiskAssessment NextAssessment { get; set; }

        /// <summary>
        /// The per-concept results that make up Igr and PonderacionTotal.
        /// </summary>
        public ICollection<RiskAssessmentConcept> Concepts { get; set; }

    }
}
