/*
 * Event payload naming the tenant for which recurring payments were enabled.
 */
using Abp.Events.Bus;

namespace Peltafen.Compliance.MultiTenancy
{
    public class RecurringPaymentsEnabledEventData : EventData
    {
        public int TenantId { get; set; }
    }
}
