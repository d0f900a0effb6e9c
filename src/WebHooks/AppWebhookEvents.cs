/*
 * Holds the constant event name string for the test webhook.
 */
namespace Peltafen.Compliance.WebHooks
{
    public static class AppWebhookEvents
    {
        public const string Test = "App.TestWebhook";
    }
}
