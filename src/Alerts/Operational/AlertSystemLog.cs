/*
 * Maps to the AlertSystemLog table in the Alerts schema with a long key; each row carries its
 * tenant, its alert's id, a UTC creation time and a message.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;

namespace Peltafen.Compliance.Alerts.Operational
{
    /// <summary>
    /// An entry the system writes in an alert's log (Alert.SystemLogs).
    /// </summary>
    [Table("AlertSystemLog", Schema = "Alerts")]
    public class AlertSystemLog : Entity<long>
    {
        [Required]
        public int TenantId { get; set; }

        [Required]
        public long AlertId { get; set; }

        [Required]
        public DateTime CreatedOnUtc { get; set; }

        [Required]
        public string Message { get; set; }

        /// <summary>
        /// EF Core pairs this navigation with AlertId by naming convention, so AlertId is the
        /// foreign key.
        /// </summary>
        public Alert Alert { get; set; }
    }
}
