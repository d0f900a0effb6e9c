/*
 * Stores the unbounded text columns of an alert, its opinion and forced-closure reason, in a
 * separate table that refers to the alert by AlertId and TenantId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Peltafen.Compliance.Commons;

namespace Peltafen.Compliance.Alerts.Operational
{
    [Table("AlertClobData", Schema = "Alerts")]
    public class AlertClobData
    {
        [Required]
        public long AlertId { get; set; }

        [Required]
        public int TenantId { get; set; }

        public string Opinion { get; set; }
        public string ForcedClosureReason { get; set; }
    }
}
