/*
 * Event payload naming the tenant and edition for which recurring payments were disabled.
 */
using Abp.Events.Bus;

namespace Peltafen.Compliance.MultiTenancy
{
    public class RecurringPaymentsDisabledEventData : EventData
    {
        public int TenantId { get; set; }

        public int EditionId { get; set; }
    }
}
