namespace Peltafen.Compliance.Documents
{
    /// <summary>
    /// Name and e-mail of the user who acted on a document, carried in its notifications.
    /// </summary>
    public class UserInfo
    {
        public string FullName { get; set; }

        public string Email { get; set; }

        public UserInfo(string fullName, string email)
        {
            FullName = fullName;
            Email = email;
        }
    }
}
