namespace Peltafen.Compliance.Data.Capture
{
    /// <summary>
    /// Where an import reads its data from. Stored by member name in nvarchar(24).
    /// </summary>
    public enum OriginKind
    {
        File,
        Folder,
        Database
    }
}
