namespace Peltafen.Compliance.Alerts.Parametrization
{
    /// <summary>
    /// Whether the alerts of a rule start their workflow instance on creation or by hand.
    /// Stored by member name in nvarchar(32).
    /// </summary>
    public enum WorkflowMappingMode
    {
        Automatic,
        Manual
    }
}
