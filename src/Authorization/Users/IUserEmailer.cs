using System.Threading.Tasks;

namespace Peltafen.Compliance.Authorization.Users
{
    /// <summary>
    /// Sends the e-mails addressed to users.
    /// </summary>
    public interface IUserEmailer
    {
        Task SendEmailActivationLinkAsync(User user, string link, string plainPassword);
    }
}
