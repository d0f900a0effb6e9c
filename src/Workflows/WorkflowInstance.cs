/*
 * Stores one workflow instance in the Workflows schema under a string key: tenant, serialized
 * definition, the triggering event's id, name, type, source and optional expiry, optional ids of a
 * person, an assigned user and an OUTreatmentId, two endpoints, and creation and closure data.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Auditing;
using Abp.Domain.Entities.Auditing;
using Abp.Extensions;
using Newtonsoft.Json;
using Peltafen.Compliance.Authorization.Users;

namespace Peltafen.Compliance.Workflows
{
    [Table("WorkflowInstance", Schema = "Workflows")]
    public class WorkflowInstance : Abp.Domain.Entities.Entity<string>
    {
        [Required] public int TenantId { get; set; }

        [Required] public string SerializedDefinition { get; set; }

        /// <summary>
        /// varchar columns are not Unicode, so EventId, EventSource and both endpoints hold only
        /// characters of the database code page, while EventName and EventType are stored as
        /// Unicode.
        /// </summary>
        [Column(TypeName = "varchar(128)")]
        public string EventId { get; set; }

        [MaxLength(256)] public string EventName { get; set; }

        [MaxLength(384)]
        [Column(TypeName = "nvarchar(384)")]
        public string EventType { get; set; }

        [MaxLength(128)]
        [Column(TypeName = "varchar(128)")]
        public string EventSource { get; set; }

        public DateTime? EventExpirationDate { get; set; }
        public long? OUTreatmentId { get; set; }
        public long? AssignedUserId { get; set; }
        public long? PersonId { get; set; }

        [MaxLength(512)]
        [Column(TypeName = "varchar(512)")]
        public string TreatmentEndpoint { get; set; }

        [MaxLength(512)]
        [Column(TypeName = "varchar(512)")]
        public string ViewEndpoint { get; set; }

        /// <summary>
        /// Not filled by ABP, since Entity&lt;string&gt; brings no auditing; whoever creates the
        /// instance must set it.
        /// </summary>
        [Required] public DateTime CreatedOnUtc { get; set; }
        public long? CreatedByUserId { get; set; }

        public DateTime? ClosedOnUtc { get; set; }
        public long? ClosedByUserId { get; set; }
        public bool ForcedClosure { get; set; }
        /// <summary>
        /// No length limit, so on SQL Server the reason maps to nvarchar(max).
        /// </summary>
        public string ForcedClosureReason { get; set; }

        /// <summary>
        /// Paired with CreatedByUserId and ClosedByUserId by EF Core's navigation-name-plus-Id
        /// convention.
        /// </summary>
        public User CreatedByUser { get; set; }
        public User ClosedByUser { get; set; }
    }
}
