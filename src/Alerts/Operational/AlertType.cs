namespace Peltafen.Compliance.Alerts.Operational
{
    /// <summary>
    /// How an alert came to be: raised by a rule, entered by hand, or raised for a noncompliance.
    /// </summary>
    public enum AlertType
    {
        Rule,
        Manual,
        Noncompliance
    }
}
