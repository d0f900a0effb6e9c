namespace Peltafen.Compliance.Alerts.Parametrization
{
    /// <summary>
    /// Which persons a rule leaves out when it raises alerts. Stored by member name in nvarchar(32).
    /// </summary>
    public enum PersonSkipOption
    {
        None,
        SkipIfOpenAlert,
        SkipIfAnyAlert
    }
}
