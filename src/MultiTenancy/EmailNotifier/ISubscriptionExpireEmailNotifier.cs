/*
 * Contract for telling a tenant's admin that a named subscription ends on a date.
 */
using System;
using System.Threading.Tasks;
using Abp;

namespace Peltafen.Compliance.MultiTenancy.EmailNotifier;

public interface ISubscriptionExpireEmailNotifier
{
    Task NotifyAsync(int tenantId, UserIdentifier admin, string name, DateTime endDate, int days);
}
