using System;
using System.Threading.Tasks;
using Abp;
using Abp.Domain.Uow;
using Abp.Net.Mail;
using Peltafen.Compliance.Net.Emailing;

namespace Peltafen.Compliance.MultiTenancy.EmailNotifier;

/// <summary>
/// E-mails a tenant's admin that the subscription ends on a given date.
/// </summary>
public class SubscriptionExpireEmailNotifier : ComplianceDomainServiceBase, ISubscriptionExpireEmailNotifier
{
    private readonly IEmailSender _emailSender;
    private readonly IEmailTemplateProvider _emailTemplateProvider;

    public SubscriptionExpireEmailNotifier(
        IEmailSender emailSender,
        IEmailTemplateProvider emailTemplateProvider)
    {
        _emailSender = emailSender;
        _emailTemplateProvider = emailTemplateProvider;
    }

    /// <summary>
    /// The admin is looked up in the tenant; nothing is sent when the user is gone or has no
    /// e-mail address.
    /// </summary>
    public async Task NotifyAsync(int tenantId, UserIdentifier admin, string name, DateTime endDate, int days)
    {
        await UnitOfWorkManager.WithUnitOfWorkAsync(async () =>
        {
            using (CurrentUnitOfWork.SetTenantId(tenantId))
            {
                var user = await UserManager.GetUserOrNullAsync(admin);
                if (user == null || string.IsNullOrWhiteSpace(user.EmailAddress))
                {
                    return;
                }

                var title = L("SubscriptionExpireEmailTitle");
                var body = L("SubscriptionExpireEmailBody", name, endDate.ToShortDateString(), days);
                var html = _emailTemplateProvider.GetDefaultTemplate(tenantId)
                    .Replace("{title}", title)
                    .Replace("{subTitle}", title)
                    .Replace("{body}", body);

                await _emailSender.SendAsync(user.EmailAddress, title, html);
            }
        });
    }
}
