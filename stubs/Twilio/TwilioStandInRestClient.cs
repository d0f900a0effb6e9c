// Stands in for the Twilio REST API (not reachable here): a Twilio SDK rest client whose HTTP
// client answers the SDK's requests itself instead of calling api.twilio.com.
using Twilio;
using Twilio.Clients;

namespace Peltafen.Compliance.Stubs.TwilioRest
{
    public class TwilioStandInRestClient : TwilioRestClient
    {
        public TwilioStandInRestClient(string accountSid, string authToken)
            : this(accountSid, authToken, new TwilioStandInHttpClient())
        {
        }

        private TwilioStandInRestClient(string accountSid, string authToken, TwilioStandInHttpClient httpClient)
            : base(accountSid, authToken, accountSid, null, httpClient, null)
        {
            StandIn = httpClient;
        }

        /// <summary>
        /// What the SDK sent through this client.
        /// </summary>
        public TwilioStandInHttpClient StandIn { get; }

        /// <summary>
        /// Initializes the SDK with these credentials and puts a stand-in behind it. A later
        /// TwilioClient.Init with the same credentials keeps it; other credentials drop it.
        /// </summary>
        public static TwilioStandInRestClient Install(string accountSid, string authToken)
        {
            TwilioClient.Init(accountSid, authToken);
            var client = new TwilioStandInRestClient(accountSid, authToken);
            TwilioClient.SetRestClient(client);
            return client;
        }
    }
}
