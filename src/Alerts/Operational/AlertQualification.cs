namespace Peltafen.Compliance.Alerts.Operational
{
    /// <summary>
    /// Qualification given to an alert. Stored by member name in nvarchar(16).
    /// </summary>
    public enum AlertQualification
    {
        Unqualified,
        Usual,
        Unusual,
        Suspicious
    }
}
