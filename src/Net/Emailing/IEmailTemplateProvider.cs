/*
 * Contract returning the default e-mail template for an optional tenant id.
 */
namespace Peltafen.Compliance.Net.Emailing;

public interface IEmailTemplateProvider
{
    string GetDefaultTemplate(int? tenantId);
}
