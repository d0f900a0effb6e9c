namespace Peltafen.Compliance.RiskMatrix.Operational
{
    /// <summary>
    /// State of a batch run. Stored by member name in nvarchar(24).
    /// </summary>
    public enum ProcessState
    {
        Pending,
        Running,
        Finished,
        Failed,
        Cancelled
    }
}
