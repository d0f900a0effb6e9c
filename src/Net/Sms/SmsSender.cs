/*
 * Sends no SMS. SendAsync writes the number and message to the debug log and returns an already
 * completed task.
 */
using System.Threading.Tasks;
using Abp.Dependency;
using Castle.Core.Logging;

namespace Peltafen.Compliance.Net.Sms;

public class SmsSender : ISmsSender, ITransientDependency
{
    public SmsSender()
    {
        // Starts with the no-op logger, so the debug call works when no logger is set.
        Logger = NullLogger.Instance;
    }

    public ILogger Logger { get; set; }

    public Task SendAsync(string number, string message)
    {
        Logger.Debug($"SMS sent to {number}: {message}");
        return Task.FromResult(0);
    }
}
