/*
 * Links an alert to an operation that gave rise to it, named by the string OperationId and
 * OperationKind, and records whether that operation was marked unusual.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Peltafen.Compliance.Commons;

namespace Peltafen.Compliance.Alerts.Operational
{
    [Table("AlertOriginOperation", Schema = "Alerts")]
    public class AlertOriginOperation : Entity<long>
    {
        #region Declaracion de propiedades publicas

        [Required]
        public int TenantId { get; set; }

        [Required]
        public long AlertId { get; set; }

        [Required]
        [MaxLength(128)]
        public string OperationId { get; set; }

        [Required]
        [MaxLength(64)]
        public string OperationKind { get; set; }

        [Required]
        public bool IsUnusual { get; set; }

        /// <summary>
        /// The time, user and reason are all optional, so a row can be saved with IsUnusual alone,
        /// and nothing here ties them to the flag's value.
        /// </summary>
        public DateTime? IsUnusualTime { get; set; }

        public long? IsUnusualUserId { get; set; }

        public string IsUnusualReason { get; set; }

        #endregion

        #region Declaracion de propiedades de navegacion

        public Alert Alert { get; set; }

        #endregion
    }
}
