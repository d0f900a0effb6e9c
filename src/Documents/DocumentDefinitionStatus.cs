namespace Peltafen.Compliance.Documents
{
    /// <summary>
    /// Lifecycle of a document definition, from the first draft to the archived old version.
    /// </summary>
    public enum DocumentDefinitionStatus
    {
        Draft,
        Editing,
        PendingApproval,
        Validated,
        PendingPublication,
        Publised,
        Archieved
    }
}
