/*
 * Links a Person to an activity held as a Descriptive row, with a flag for whether that activity
 * is the principal one.
 */
using Abp.Authorization.Users;
using Abp.Domain.Entities.Auditing;
using Peltafen.Compliance.Commons;
using Microsoft.EntityFrameworkCore;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.People
{
    /// <summary>
    /// The unique index on ActividadId, PersonId and TenantId allows each activity only once per
    /// person and tenant. A second assignment fails at the database even when the first row is
    /// soft-deleted.
    /// </summary>
    [Table("PersonActividad", Schema = "People")]
    [Index("ActividadId","PersonId","TenantId", IsUnique = true, Name = "UX_PersonAcividad")]
    public class PersonActividad : FullAuditedEntity<long>
    {
        [Required]
        public int TenantId { get; set; }
        /// <summary>
        /// Person (longs are used by default for keys).
        /// </summary>
        [Required]
        public long PersonId { get; set; }

        /// <summary>
        /// ActividadId.
        /// </summary>
        [Required]
        public long ActividadId { get; set; }

        [Required]
        public bool Principal { get; set; }

        public Descriptive Actividad { get; set; }
    }
}
