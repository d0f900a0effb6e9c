/*
 * Checks chat features for a sender tenant and a target tenant, and either id may be null.
 */
namespace Peltafen.Compliance.Chat
{
    public interface IChatFeatureChecker
    {
        void CheckChatFeatures(int? sourceTenantId, int? targetTenantId);
    }
}
