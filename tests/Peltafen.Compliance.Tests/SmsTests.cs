/*
 * Checks the two SMS senders: the module's default sender only writes the number and text to its
 * logger, while the Twilio sender sends through the Twilio SDK to a REST client installed with the
 * configured account, whose received messages the test reads back.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Castle.Core.Logging;
using Peltafen.Compliance.Net.Sms;
using Peltafen.Compliance.Stubs.TwilioRest;
using Twilio.Exceptions;
using Xunit;

namespace Peltafen.Compliance.Tests
{
    public class SmsTests : ComplianceTestBase
    {
        /// <summary>
        /// Keeps every message at Debug level and above in memory so a test can search what was
        /// written.
        /// </summary>
        private class RecordingLogger : LevelFilteredLogger
        {
            public readonly List<string> Lines = new List<string>();

            public RecordingLogger() : base(LoggerLevel.Debug)
            {
            }

            /// <summary>
            /// Returns itself so that child loggers record into the same list.
            /// </summary>
            public override ILogger CreateChildLogger(string loggerName) => this;

            protected override void Log(LoggerLevel loggerLevel, string loggerName, string message, Exception exception) => Lines.Add(message);
        }

        [Fact]
        public async Task Module_sender_only_logs_the_number_and_message()
        {
            var sender = Resolve<ISmsSender>();
            var logger = new RecordingLogger();
            ((SmsSender)sender).Logger = logger;

            await sender.SendAsync("+5491100000000", "Your code is 123456");

            Assert.Contains(logger.Lines, l => l.Contains("+5491100000000") && l.Contains("Your code is 123456"));
        }

        [Fact]
        public async Task Twilio_sender_sends_through_the_sdk_and_surfaces_refusals()
        {
            var configuration = Resolve<TwilioSmsSenderConfiguration>();
            // Installed with the configured credentials before the sender is resolved, so the
            // sender's SDK calls reach it.
            var twilio = TwilioStandInRestClient.Install(configuration.AccountSid, configuration.AuthToken);
            var sender = Resolve<TwilioSmsSender>();

            await sender.SendAsync("+5491155555555", "Document ready");

            var message = Assert.Single(twilio.StandIn.Messages, m => m.To == "+5491155555555");
            Assert.Equal(configuration.SenderNumber, message.From);
            Assert.Equal("Document ready", message.Body);
            // An empty recipient is refused, and the SDK's ApiException must reach the caller
            // instead of being swallowed.
            await Assert.ThrowsAsync<ApiException>(() => sender.SendAsync("", "Document ready"));
        }
    }
}
