/*
 * Returns the e-mail template that GetTemplate yields for the default-tenant template setting
 * name.
 */
using Abp.Dependency;
using Abp.Extensions;

namespace Peltafen.Compliance.Net.Emailing;

public partial class EmailTemplateProvider : IEmailTemplateProvider, ISingletonDependency
{
    public string GetDefaultTemplate(int? tenantId)
    {
        return GetTemplate(EmailSettingNames.DefaultTenantTemplate);
    }
}
