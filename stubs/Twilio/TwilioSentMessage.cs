// Stands in for the Twilio REST API's message record (not reachable here): one message the
// Twilio stand-in accepted.
using System;

namespace Peltafen.Compliance.Stubs.TwilioRest
{
    public class TwilioSentMessage
    {
        public TwilioSentMessage(string sid, string accountSid, string to, string from, string messagingServiceSid, string body, DateTime createdUtc)
        {
            Sid = sid;
            AccountSid = accountSid;
            To = to;
            From = from;
            MessagingServiceSid = messagingServiceSid;
            Body = body;
            CreatedUtc = createdUtc;
        }

        public string Sid { get; }

        public string AccountSid { get; }

        public string To { get; }

        public string From { get; }

        public string MessagingServiceSid { get; }

        public string Body { get; }

        public DateTime CreatedUtc { get; }
    }
}
