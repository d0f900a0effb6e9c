namespace Peltafen.Compliance.People
{
    /// <summary>
    /// Kind of person. Stored as a number; the list views read it back as a byte.
    /// </summary>
    public enum PersonType : byte
    {
        Fisica,
        Juridica
    }
}
