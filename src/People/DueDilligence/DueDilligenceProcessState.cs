namespace Peltafen.Compliance.People.DueDilligence
{
    /// <summary>
    /// State of a due-diligence process. Stored by member name in nvarchar(32).
    /// </summary>
    public enum DueDilligenceProcessState
    {
        Started,
        AwaitingInformation,
        UnderReview,
        Finished,
        Cancelled,
        Expired
    }
}
