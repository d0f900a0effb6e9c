/*
 * Declares a single parameterless asynchronous method that publishes a test webhook.
 */
using System.Threading.Tasks;

namespace Peltafen.Compliance.WebHooks
{
    public interface IAppWebhookPublisher
    {
        Task PublishTestWebhook();
    }
}
