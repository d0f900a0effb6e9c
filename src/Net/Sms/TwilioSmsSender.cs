/*
 * Sends an SMS through Twilio's REST API. The account credentials and the sending number come from
 * a configuration object that is created with the sender rather than injected.
 */
using System.Threading.Tasks;
using Abp.Dependency;
using Castle.Core.Logging;
using Twilio;
using Twilio.Http;
using Twilio.Rest.Api.V2010.Account;
using Twilio.Types;

namespace Peltafen.Compliance.Net.Sms;

public class TwilioSmsSender : ISmsSender, ITransientDependency
{
    private readonly TwilioSmsSenderConfiguration _twilioSmsSenderConfiguration = new TwilioSmsSenderConfiguration();

    public  async Task SendAsync(string number, string message)
    {
        // TwilioClient.Init sets Twilio's process-wide default client, so every send
        // re-initializes it with these credentials before the message is created.
        TwilioClient.Init(_twilioSmsSenderConfiguration.AccountSid, _twilioSmsSenderConfiguration.AuthToken);
            
        await MessageResource.CreateAsync(
            to: new PhoneNumber(number),    //Cell Phone Number
            from: new PhoneNumber(_twilioSmsSenderConfiguration.SenderNumber),    //Twilio Phone Number
            body: message);
    }
}
