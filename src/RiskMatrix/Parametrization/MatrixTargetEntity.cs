namespace Peltafen.Compliance.RiskMatrix.Parametrization
{
    /// <summary>
    /// The entity a matrix evaluates. Stored by member name in nvarchar(16).
    /// </summary>
    public enum MatrixTargetEntity
    {
        Person,
        Customer,
        Supplier
    }
}
