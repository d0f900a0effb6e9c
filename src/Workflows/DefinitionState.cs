namespace Peltafen.Compliance.Workflows
{
    /// <summary>
    /// State of a workflow definition. Stored by member name in nvarchar(24).
    /// </summary>
    public enum DefinitionState
    {
        Draft,
        Published,
        Disabled
    }
}
