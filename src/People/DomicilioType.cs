namespace Peltafen.Compliance.People
{
    /// <summary>
    /// Tipo de domicilio. Stored by member name in nvarchar(16).
    /// </summary>
    public enum DomicilioType
    {
        Real,
        Legal,
        Fiscal,
        Comercial,
        Laboral
    }
}
