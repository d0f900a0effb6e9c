namespace Peltafen.Compliance.People.DueDilligence
{
    /// <summary>
    /// Outcome of a due-diligence process. Stored by member name in nvarchar(24).
    /// </summary>
    public enum DueDilligenceProcessResult
    {
        Approved,
        Conditioned,
        Rejected
    }
}
