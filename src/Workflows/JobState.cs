namespace Peltafen.Compliance.Workflows
{
    /// <summary>
    /// State of a job. Stored by member name in nvarchar(24).
    /// </summary>
    public enum JobState
    {
        Pending,
        Taken,
        Posponed,
        Treated,
        Cancelled
    }
}
