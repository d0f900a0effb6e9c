/*
 * Exposes the Twilio account id, auth token and sender phone number as fixed strings. No settings,
 * features or tenant data are read.
 */
using Abp.Application.Features;
using Abp.Dependency;
using Abp.Extensions;
using Abp.Zero.Configuration;
using Castle.Core.Logging;

namespace Peltafen.Compliance.Net.Sms;

public class TwilioSmsSenderConfiguration : ITransientDependency
{
    public string AccountSid
    {
        get { return "TWILIO-ACCT-SID-HERE"; }
    }
    public string AuthToken
    {
        get { return "TWILIO-AUTH-TOKEN-HERE"; }
    }
    public string SenderNumber
    {
        get { return "+123456789"; }
    }
}
