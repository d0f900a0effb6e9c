namespace Peltafen.Compliance.Authorization.Users
{
    /// <summary>
    /// Sends the e-mails addressed to users.
    /// </summary>
    public interface IUserEmailer
    {
    }
}
