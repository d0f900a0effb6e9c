/*
 * Event payload carrying a tenant's id and its previous and new edition ids, either of which may
 * be null.
 */
using Abp.Events.Bus;

namespace Peltafen.Compliance.MultiTenancy
{
    public class TenantEditionChangedEventData : EventData
    {
        public int TenantId { get; set; }
        public int? OldEditionId { get; set; }
        public int? NewEditionId { get; set; }
    }
}
