using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using Abp;
using Abp.Domain.Uow;
using Abp.Localization;
using Abp.Localization.Sources;
using Abp.Net.Mail;
using Abp.Notifications;
using Abp.RealTime;
using Peltafen.Compliance.Authorization.Users;

namespace Peltafen.Compliance.Notifications;

/// <summary>
/// The e-mail half: users without a live connection get each notification by e-mail.
/// </summary>
public partial class EmailRealTimeNotifier : IDisposable
{
    private readonly IOnlineClientManager _onlineClientManager;
    private readonly IEmailSender _emailSender;
    private readonly ILocalizationManager _localizationManager;

    public EmailRealTimeNotifier(
        IUnitOfWorkManager unitOfWorkManager,
        UserManager userManager,
        IOnlineClientManager onlineClientManager,
        IEmailSender emailSender,
        ILocalizationManager localizationManager)
    {
        WorkScope = new TenantWorkScope(unitOfWorkManager);
        UserManager = userManager;
        _onlineClientManager = onlineClientManager;
        _emailSender = emailSender;
        _localizationManager = localizationManager;
    }

    /// <summary>
    /// Used for every published notification, not only when a publisher names it as a target.
    /// </summary>
    public bool UseOnlyIfRequestedAsTarget => false;

    protected TenantWorkScope WorkScope { get; }

    protected UserManager UserManager { get; }

    protected virtual async Task<bool> IsUserConnectedAsync(User user)
    {
        return user != null && await _onlineClientManager.IsOnlineAsync(user.ToUserIdentifier());
    }

    /// <summary>
    /// Users that were not found or have no e-mail address are skipped.
    /// </summary>
    protected virtual async Task SendEmailsAsync(List<User> users, UserNotification[] userNotifications)
    {
        // The lookups are done; the unit of work gets its own tenant back.
        WorkScope.Dispose();

        foreach (var user in users.Where(u => u != null && !string.IsNullOrWhiteSpace(u.EmailAddress)))
        {
            var notification = userNotifications.First(n => n.UserId == user.Id && n.TenantId == user.TenantId).Notification;
            var title = notification.Data?["Title"]?.ToString() ?? L("NotificationEmailTitle");
            var body = GetMessage(notification);

            var mail = new MailMessage
            {
                Subject = title,
                Body = SetTemplate(title, notification.NotificationName, body),
                IsBodyHtml = true
            };
            mail.To.Add(user.EmailAddress);

            await _emailSender.SendAsync(mail);
        }
    }

    private string GetMessage(TenantNotification notification)
    {
        switch (notification.Data)
        {
            case MessageNotificationData messageData:
                return messageData.Message;
            case LocalizableMessageNotificationData localizableData:
                var message = _localizationManager.GetString(localizableData.Message.SourceName, localizableData.Message.Name);
                foreach (var pair in localizableData.Properties)
                {
                    message = message.Replace("{" + pair.Key + "}", pair.Value?.ToString());
                }
                return message;
            default:
                return L("NotificationEmailBody", notification.NotificationName);
        }
    }

    private string L(string name, params object[] args)
    {
        return _localizationManager.GetSource(ComplianceConsts.LocalizationSourceName).GetString(name, args);
    }

    public void Dispose()
    {
        WorkScope.Dispose();
    }

    /// <summary>
    /// Switches the tenant of the current unit of work. Each switch undoes the previous one, and
    /// disposing undoes the last, so the unit of work ends with the tenant it had.
    /// </summary>
    protected class TenantWorkScope : IDisposable
    {
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private IDisposable _tenantScope;

        public TenantWorkScope(IUnitOfWorkManager unitOfWorkManager)
        {
            _unitOfWorkManager = unitOfWorkManager;
        }

        public Task SetTenantIdAsync(int? tenantId)
        {
            if (_unitOfWorkManager.Current == null)
            {
                throw new AbpException("The tenant can only be set within a unit of work.");
            }

            _tenantScope?.Dispose();
            _tenantScope = _unitOfWorkManager.Current.SetTenantId(tenantId);
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            _tenantScope?.Dispose();
            _tenantScope = null;
        }
    }
}
