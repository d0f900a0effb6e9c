namespace Peltafen.Compliance.Documents
{
    /// <summary>
    /// The role a user holds on a document type; it decides which notifications the user gets.
    /// </summary>
    public enum UserDocumentTypePermission
    {
        Assignee,
        Reviewer,
        Publisher
    }
}
