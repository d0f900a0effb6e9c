namespace Peltafen.Compliance.Documents
{
    /// <summary>
    /// State of one user's copy of a published document.
    /// </summary>
    public enum DocumentStatus
    {
        Pending,
        Read,
        Expired
    }
}
