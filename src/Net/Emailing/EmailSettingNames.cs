namespace Peltafen.Compliance.Net.Emailing;

public static class EmailSettingNames
{
    /// <summary>
    /// Name of the embedded resource that holds the default tenant e-mail template.
    /// </summary>
    public const string DefaultTenantTemplate = "Peltafen.Compliance.Net.Emailing.EmailTemplates.default.html";
}
