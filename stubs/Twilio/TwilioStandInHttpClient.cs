// Stands in for the Twilio REST API (not reachable here): receives the SDK's Messages create
// requests, keeps them, and answers as the API does - a message resource built from the request,
// or an error status the SDK turns into an ApiException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Twilio.Http;

namespace Peltafen.Compliance.Stubs.TwilioRest
{
    public class TwilioStandInHttpClient : HttpClient
    {
        private static readonly Regex MessagesPath = new Regex("^/2010-04-01/Accounts/(?<account>[^/]+)/Messages\\.json$");

        private readonly List<TwilioSentMessage> _messages = new List<TwilioSentMessage>();

        /// <summary>
        /// A snapshot of the messages accepted so far.
        /// </summary>
        public IReadOnlyList<TwilioSentMessage> Messages
        {
            get
            {
                lock (_messages)
                {
                    return _messages.ToArray();
                }
            }
        }

        public override Response MakeRequest(Request request)
        {
            LastRequest = request;
            LastResponse = Answer(request);
            return LastResponse;
        }

        public override Task<Response> MakeRequestAsync(Request request)
        {
            return Task.FromResult(MakeRequest(request));
        }

        private Response Answer(Request request)
        {
            // Only the presence of a username or an auth strategy is checked. The Twilio API
            // answers 401 for an account SID or token it does not know, which never happens here.
            if (string.IsNullOrEmpty(request.Username) && request.AuthStrategy == null)
            {
                return Error(HttpStatusCode.Unauthorized, 20003, "Authenticate");
            }

            var match = MessagesPath.Match(request.ConstructUrl().AbsolutePath);
            if (!HttpMethod.Post.Equals(request.Method) || !match.Success)
            {
                return Error(HttpStatusCode.NotFound, 20404, "The requested resource was not found");
            }

            var to = Param(request, "To");
            var from = Param(request, "From");
            var messagingServiceSid = Param(request, "MessagingServiceSid");
            var body = Param(request, "Body");

            // Any non-blank To is accepted. The Twilio API also rejects numbers it cannot parse, a
            // check this class never makes.
            if (string.IsNullOrWhiteSpace(to))
            {
                return Error(HttpStatusCode.BadRequest, 21604, "A 'To' phone number is required.");
            }

            if (string.IsNullOrWhiteSpace(from) && string.IsNullOrWhiteSpace(messagingServiceSid))
            {
                return Error(HttpStatusCode.BadRequest, 21603, "A 'From' phone number is required.");
            }

            if (string.IsNullOrEmpty(body) && Param(request, "MediaUrl") == null && Param(request, "ContentSid") == null)
            {
                return Error(HttpStatusCode.BadRequest, 21602, "Message body is required.");
            }

            var message = new TwilioSentMessage(
                "SM" + Guid.NewGuid().ToString("N"),
                match.Groups["account"].Value,
                to,
                from,
                messagingServiceSid,
                body,
                DateTime.UtcNow);

            lock (_messages)
            {
                _messages.Add(message);
            }

            var created = message.CreatedUtc.ToString("ddd, dd MMM yyyy HH:mm:ss '+0000'", CultureInfo.InvariantCulture);
            // The status is always "queued" and num_segments is always 1, whatever the body
            // length. The Twilio API counts segments from the body and later moves a message on to
            // sent or delivered.
            var json = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                ["sid"] = message.Sid,
                ["account_sid"] = message.AccountSid,
                ["to"] = message.To,
                ["from"] = message.From,
                ["messaging_service_sid"] = message.MessagingServiceSid,
                ["body"] = message.Body,
                ["status"] = "queued",
                ["direction"] = "outbound-api",
                ["num_segments"] = "1",
                ["num_media"] = "0",
                ["api_version"] = "2010-04-01",
                ["date_created"] = created,
                ["date_updated"] = created,
                ["date_sent"] = null,
                ["price"] = null,
                ["price_unit"] = "USD",
                ["error_code"] = null,
                ["error_message"] = null,
                ["uri"] = $"/2010-04-01/Accounts/{message.AccountSid}/Messages/{message.Sid}.json",
                ["subresource_uris"] = new Dictionary<string, string>
                {
                    ["media"] = $"/2010-04-01/Accounts/{message.AccountSid}/Messages/{message.Sid}/Media.json"
                }
            });

            return new Response(HttpStatusCode.Created, json, null);
        }

        private static string Param(Request request, string name)
        {
            return request.PostParams
                .Where(p => p.Key == name)
                .Select(p => p.Value)
                .FirstOrDefault();
        }

        private static Response Error(HttpStatusCode status, int code, string message)
        {
            var json = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                ["code"] = code,
                ["message"] = message,
                ["more_info"] = "https://www.twilio.com/docs/errors/" + code,
                ["status"] = (int)status
            });

            return new Response(status, json, null);
        }
    }
}
