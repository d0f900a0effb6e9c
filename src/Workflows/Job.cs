/*
 * Maps a job for a step within a workflow instance to Workflows.Job. It holds the organization
 * unit and the user ids for the job's people, its state, priority, dates and comment, and
 * navigation properties that load the related rows.
 */
using System;
using Abp.Domain.Entities;
using Abp.Organizations; 
using Peltafen.Compliance.Authorization.Users;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.Workflows
{
    [Table("Job", Schema = "Workflows")]
    public class Job : Entity<string>
    {
        [Required, MaxLength(50)]
        public string InstanceId { get; set; }
        /// <summary>
        /// An optional id of another job; null is allowed.
        /// </summary>
        [MaxLength(50)]
        public string PrevJobId { get; set; }
        [Required]
        public long AssignedOUId { get; set; }
        [Required]
        public bool AssignedToManager { get; set; }
        /// <summary>
        /// Both user ids are nullable, so a job can exist with neither user set.
        /// </summary>
        public long? AssigneeUserId { get; set; }
        public long? AssignedUserId { get; set; }
        /// <summary>
        /// The column is declared as nvarchar(24).
        /// </summary>
        [Required, Column(TypeName = "nvarchar(24)")]
        public JobState State { get; set; }
        [Required]
        public JobPriority Priority { get; set; }
        [Required]
        public DateTime CreatedOnUtc { get; set; }
        public long? CreatedByUserId { get; set; }
        public DateTime? ExpirationDate { get; set; }
        [Required]
        public bool Returned { get; set; }
        /// <summary>
        /// Null when no postponement date is set.
        /// </summary>
        public DateTime? PosponedTo { get; set; }
        public DateTime? TreatedOnUtc { get; set; }
        public long? TreatedByUserId { get; set; }
        public string Comment { get; set; }
        [Required, MaxLength(50)]
        public string StepId { get; set; }
        public DateTime? TakenAtUtc { get; set; }
        public long? TakenByUserId { get; set; }
        [Required]
        public int TenantId { get; set; } 

        //
        // NAVIGATION
        //
        public WorkflowInstance Instance { get; set; }

        /// <summary>
        /// Each navigation pairs with the id property whose name is the navigation's name plus
        /// "Id", e.g. AssignedOU with AssignedOUId. The nullable ids make their user links
        /// optional.
        /// </summary>
        public OrganizationUnit AssignedOU { get; set; }
        
        public User AssigneeUser { get; set; }

        public User AssignedUser { get; set; }

        public User CreatedByUser { get; set; }

        public User TreatedByUser { get; set; }

        public User TakenByUser { get; set; }
    }
}
