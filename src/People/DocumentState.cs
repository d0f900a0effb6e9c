namespace Peltafen.Compliance.People
{
    /// <summary>
    /// State of a customer or supplier document. Stored by member name in nvarchar(24).
    /// </summary>
    public enum DocumentState
    {
        Pending,
        Promised,
        Received,
        Expired
    }
}
