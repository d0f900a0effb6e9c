using System;
using System.Net;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Net.Mail;
using Peltafen.Compliance.Net.Emailing;

namespace Peltafen.Compliance.Authorization.Users
{
    public class UserEmailer : ComplianceServiceBase, IUserEmailer, ITransientDependency
    {
        private readonly IEmailSender _emailSender;
        private readonly IEmailTemplateProvider _emailTemplateProvider;

        public UserEmailer(IEmailSender emailSender, IEmailTemplateProvider emailTemplateProvider)
        {
            _emailSender = emailSender;
            _emailTemplateProvider = emailTemplateProvider;
        }

        /// <summary>
        /// Sends the user name and password with the link that confirms the e-mail address: the given
        /// link with the user id, tenant id and the user's confirmation code added to its query.
        /// </summary>
        public async Task SendEmailActivationLinkAsync(User user, string link, string plainPassword)
        {
            link += (link.Contains('?') ? "&" : "?") + $"userId={user.Id}&tenantId={user.TenantId}&confirmationCode={Uri.EscapeDataString(user.EmailConfirmationCode)}";
            var title = L("EmailActivationTitle");
            var body = L("EmailActivationBody", WebUtility.HtmlEncode(user.UserName), WebUtility.HtmlEncode(plainPassword), WebUtility.HtmlEncode(link));
            var html = _emailTemplateProvider.GetDefaultTemplate(user.TenantId)
                .Replace("{title}", title)
                .Replace("{subTitle}", title)
                .Replace("{body}", body);

            await _emailSender.SendAsync(user.EmailAddress, title, html);
        }
    }
}
