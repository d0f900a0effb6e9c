/*
 * Outcome codes of ending a subscription: success, or already on the free edition.
 */
namespace Peltafen.Compliance.MultiTenancy
{
    public enum EndSubscriptionResult
    {
        Success,
        AlreadyFreeEdition
    }
}
