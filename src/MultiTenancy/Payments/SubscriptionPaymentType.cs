/*
 * How a subscription is paid: manually, recurring automatically, or recurring manually.
 */
namespace Peltafen.Compliance.MultiTenancy.Payments
{
    public enum SubscriptionPaymentType
    {
        Manual = 0,
        RecurringAutomatic = 1,
        RecurringManual = 2
    }
}
