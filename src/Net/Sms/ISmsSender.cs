/*
 * Contract for sending a text message to a phone number.
 */
using System.Threading.Tasks;

namespace Peltafen.Compliance.Net.Sms;

public interface ISmsSender
{
    Task SendAsync(string number, string message);
}
