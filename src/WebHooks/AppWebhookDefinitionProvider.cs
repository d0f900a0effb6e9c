/*
 * Registers one webhook event, AppWebhookEvents.Test, with ABP's webhook manager under a fixed
 * display name that is never translated.
 */
using Abp.Dependency;
using Abp.Localization;
using Abp.Webhooks;

namespace Peltafen.Compliance.WebHooks
{
    public class AppWebhookDefinitionProvider : WebhookDefinitionProvider
    {
        public override void SetWebhooks(IWebhookDefinitionContext context)
        {
            context.Manager.Add(new WebhookDefinition(AppWebhookEvents.Test, new FixedLocalizableString("Web hook for testing!")));
        }
    }
}
