using System.Threading.Tasks;
using Abp.Webhooks;
using Peltafen.Compliance.Authorization.Users;

namespace Peltafen.Compliance.WebHooks
{
    /// <summary>
    /// Sends the test webhook through the injected publisher.
    /// </summary>
    public class AppWebhookPublisher : ComplianceDomainServiceBase, IAppWebhookPublisher
    {
        private readonly IWebhookPublisher _webHookPublisher;

        public AppWebhookPublisher(IWebhookPublisher webHookPublisher)
        {
            _webHookPublisher = webHookPublisher;
        }

        public async Task PublishTestWebhook()
        {
            // An empty object: Abp's publisher, an application service, rejects a null data argument.
            await _webHookPublisher.PublishAsync(AppWebhookEvents.Test, new { });
        }
    }
}
