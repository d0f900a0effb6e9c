    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Abp.Domain.Entities.Auditing;

    namespace Peltafen.Compliance.RiskMatrix.Operational
{
    /// <summary>
    /// One row per batch run, tracking its state and progress.
    /// </summary>
    [Table("RiskAssessmentBatchHistory", Schema = "RM")]
    public class RiskAssessmentBatchHistory : CreationAuditedEntity<long>
    {
        [Required]
        public int TenantId { get; set; }

        /// <summary>
        /// Unique identifier for the execution
        /// </summary>
        [Required]
        [MaxLength( 128 )]
        public string ExecutionId { get; set; }

        /// <summary>
        /// The risk assessment batch config that generated this execution.
        /// </summary>
        [Required]
        public long AssessmentBatchId { get; set; }

        /// <summary>
        /// Execution status indicator
        /// </summary>
        [Required]
        [Column(TypeName = "nvarchar(24)")]
        public ProcessState ProcessState { get; set; }

        /// <summary>
        /// When the execution was started
        /// </summary>
        public DateTime? StartedOnUtc { get; set; }

        /// <summary>
        /// When the execution was ended
        /// </summary>
        public DateTime? EndedAtUtc { get; set; }

        /// <summary>
        /// How many entities should be evaluated in this run
        /// </summary>
        [Required]
        public int Total { get; set; }

        /// <summary>
        /// How many entities were evaluated so far
        /// </summary>
        [Required]
        public int Evaluated { get; set; }

        /// <summary>
        /// Reason for catastrophic failure (for example: "Missing data segmentation")
        /// </summary>
        public string FailureReason { get; set; }
    }
}
