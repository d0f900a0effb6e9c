namespace Peltafen.Compliance.Workflows
{
    /// <summary>
    /// Priority of a job. Step stores it by member name in nvarchar(12), so names stay within 12
    /// characters.
    /// </summary>
    public enum JobPriority
    {
        Low,
        Normal,
        High,
        Urgent
    }
}
