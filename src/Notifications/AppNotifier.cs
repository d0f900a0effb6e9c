/*
 * Turns user, document, tenant, export, import and edition events into ABP notifications by
 * building notification data and handing it to the injected publisher. Most methods localize a
 * message with L and address explicit user identifiers. DocumentMetadataUpdated passes an entity
 * identifier instead, and NewTenantRegisteredAsync passes tenant ids. The document-workflow
 * methods share CreateDocumentNotificationData, which attaches title, employee count,
 * general-document flag, status and user info as extra properties. The simple-message and edition
 * methods go through SendNotificationAsync, which keeps the message as an untranslated
 * LocalizableString.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.Localization;
using Abp.Notifications;
using Abp;
using Abp.Domain.Entities;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Documents;
using Peltafen.Compliance.MultiTenancy;

namespace Peltafen.Compliance.Notifications;

public class AppNotifier : ComplianceDomainServiceBase, IAppNotifier
{
    private readonly INotificationPublisher _notificationPublisher;

    public AppNotifier(
        INotificationPublisher notificationPublisher)
    {
        _notificationPublisher = notificationPublisher;
    }

    /// <summary>
    /// Only the new user receives this, at Success severity. The message takes no arguments.
    /// </summary>
    public async Task WelcomeToTheApplicationAsync(User user)
    {
        await _notificationPublisher.PublishAsync(
            AppNotificationNames.WelcomeToTheApplication,
            new MessageNotificationData(
                L("WelcomeToTheApplicationNotificationMessage")),
            severity: NotificationSeverity.Success,
            userIds: new[] { user.ToUserIdentifier() }
        );
    }

    /// <summary>
    /// Addresses the registered user themselves, with the user name filling the message
    /// placeholder.
    /// </summary>
    public async Task NewUserRegisteredAsync(User user)
    {
        await _notificationPublisher.PublishAsync(
            AppNotificationNames.NewUserRegistered,
            new MessageNotificationData(
                L("NewUserRegisteredNotificationMessage", user.UserName)),
            severity: NotificationSeverity.Info,
            userIds: new[] { user.ToUserIdentifier() }
        );
    }

    /// <summary>
    /// Publishes under the same notification name and localization key as NewUserRegisteredAsync,
    /// so recipients and subscriptions see no difference between a created user and a registered
    /// one.
    /// </summary>
    public async Task NewUserCreatedAsync(User user)
    {
        await _notificationPublisher.PublishAsync(
            AppNotificationNames.NewUserRegistered,
            new MessageNotificationData(
                L("NewUserRegisteredNotificationMessage", user.UserName)),
            severity: NotificationSeverity.Info,
            userIds: new[] { user.ToUserIdentifier() }
        );
    }
    
    /// <summary>
    /// The placeholder order is user.UserName, then userDeleted.UserName. Only user receives the
    /// notification, not the deleted account.
    /// </summary>
    public async Task UserDeletedAsync(User userDeleted, User user)
    {
        await _notificationPublisher.PublishAsync(
            AppNotificationNames.UserDeleted,
            new MessageNotificationData(
                L("UserDeletedNotificationMessage", user.UserName, userDeleted.UserName)),
            severity: NotificationSeverity.Info,
            userIds: new[] { user.ToUserIdentifier() }
        );
    }
    
    /// <summary>
    /// The caller chooses the recipients. The definition's Name is the only message argument.
    /// </summary>
    public async Task NewDocumentPublishedAsync(DocumentDefinition documentDefinition, UserIdentifier[] users)
    {
        await _notificationPublisher.PublishAsync(
            AppNotificationNames.DocumentPublished,
            new MessageNotificationData(
                L("NewDocumentPublishedNotificationMessage", documentDefinition.Name)),
            severity: NotificationSeverity.Info,
            userIds: users);
    }

    /// <summary>
    /// Same shape as NewDocumentPublishedAsync; only the notification name and localization key
    /// differ.
    /// </summary>
    public async Task DocumentReadyForValidateAsync(DocumentDefinition documentDefinition, UserIdentifier[] users)
    {
        await _notificationPublisher.PublishAsync(
            AppNotificationNames.DocumentReadyForValidate,
            new MessageNotificationData(
                L("DocumentReadyForValidateNotificationMessage", documentDefinition.Name)),
            severity: NotificationSeverity.Info,
            userIds: users);
    }
    
    /// <summary>
    /// Fills the message with the definition name and then the rejecting user's full name.
    /// </summary>
    public async Task DocumentValidationRejectedAsync(DocumentDefinition documentDefinition, UserIdentifier[] users, string rejectUserFullName, DateTime rejectDate)
    {
        await _notificationPublisher.PublishAsync(
            AppNotificationNames.DocumentValidationRejected,
            new MessageNotificationData(
                L("DocumentValidationRejectedNotificationMessage", documentDefinition.Name, rejectUserFullName)),
            severity: NotificationSeverity.Info,
            userIds: users);
    }
    
    public async Task DocumentReadyForPublishAsync(DocumentDefinition documentDefinition, UserIdentifier[] users)
    {
        await _notificationPublisher.PublishAsync(
            AppNotificationNames.DocumentReadyForPublish,
            new MessageNotificationData(
                L("DocumentReadyForPublishNotificationMessage", documentDefinition.Name)),
            severity: NotificationSeverity.Info,
            userIds: users);
    }

    /// <summary>
    /// document.Definition must be loaded, because its Name is read. The due date uses the current
    /// culture's short date pattern, so the same date renders differently under different server
    /// cultures.
    /// </summary>
    public async Task DocumentExpiredAsync(Document document, UserIdentifier[] publishers, string reader)
    {
        await _notificationPublisher.PublishAsync(
            AppNotificationNames.DocumentExpired,
            new MessageNotificationData(
                L("DocumentExpiredNotificationMessage", document.Definition.Name, reader,document.DueDate.ToShortDateString())),
            severity: NotificationSeverity.Info,
            userIds: publishers);
    }

    /// <summary>
    /// No user list is given, so it reaches the users subscribed to this notification and entity.
    /// </summary>
    public async Task DocumentMetadataUpdated(string title, string message, double totalEmployees, bool isGeneralDocument, EntityIdentifier entityIdentifier, NotificationSeverity severity, string status, UserInfo userInfo)
    {
        // After data, PublishAsync takes the entity identifier and then the severity, so these
        // positional arguments must stay in that order.
        await _notificationPublisher.PublishAsync(
            AppNotificationNames.DocumentMetadataUpdated,
            CreateDocumentNotificationData("DocumentMetadataUpdatedNotificationMessage", title, message, totalEmployees, isGeneralDocument, status, userInfo),
            entityIdentifier,
            severity);
    }

    /// <summary>
    /// Single-recipient form of the list overload below; it produces identical notification data.
    /// </summary>
    public async Task DocumentNeedsToBePublished(UserIdentifier user, string title, string message, double totalEmployees, bool isGeneralDocument, EntityIdentifier entityIdentifier, NotificationSeverity severity = NotificationSeverity.Info, string status = null, UserInfo userInfo = null)
    {
        await _notificationPublisher.PublishAsync(
            AppNotificationNames.DocumentNeedsToBePublished,
            CreateDocumentNotificationData("DocumentNeedsToBePublishedNotificationMessage", title, message, totalEmployees, isGeneralDocument, status, userInfo),
            entityIdentifier,
            severity,
            userIds: new[] { user });
    }

    /// <summary>
    /// users is converted with ToArray, so a null list throws before anything is published.
    /// </summary>
    public async Task DocumentNeedsToBePublished(List<UserIdentifier> users, string title, string message, double totalEmployees, bool isGeneralDocument, EntityIdentifier entityIdentifier, NotificationSeverity severity = NotificationSeverity.Info, string status = null, UserInfo userInfo = null)
    {
        await _notificationPublisher.PublishAsync(
            AppNotificationNames.DocumentNeedsToBePublished,
            CreateDocumentNotificationData("DocumentNeedsToBePublishedNotificationMessage", title, message, totalEmployees, isGeneralDocument, status, userInfo),
            entityIdentifier,
            severity,
            userIds: users.ToArray());
    }

    /// <summary>
    /// Same as the list overload of DocumentNeedsToBePublished, but under the validation
    /// notification name and localization key.
    /// </summary>
    public async Task DocumentNeedsValidation(List<UserIdentifier> users, string title, string message, double totalEmployees, bool isGeneralDocument, EntityIdentifier entityIdentifier, NotificationSeverity severity = NotificationSeverity.Info, string status = null, UserInfo userInfo = null)
    {
        await _notificationPublisher.PublishAsync(
            AppNotificationNames.DocumentNeedsValidation,
            CreateDocumentNotificationData("DocumentNeedsValidationNotificationMessage", title, message, totalEmployees, isGeneralDocument, status, userInfo),
            entityIdentifier,
            severity,
            userIds: users.ToArray());
    }

    public async Task NewMessage(string title, string message, NotificationSeverity severity, EntityIdentifier entityIdentifier, UserIdentifier user, string status)
    {
        // Title and message fill the localized text. Title and Status are also stored as separate
        // properties, without the employee and user fields that document notifications carry.
        var data = new MessageNotificationData(L("NewMessageNotificationMessage", title, message));
        data["Title"] = title;
        data["Status"] = status;

        await _notificationPublisher.PublishAsync(
            AppNotificationNames.NewMessage,
            data,
            entityIdentifier,
            severity,
            userIds: new[] { user });
    }

    /// <summary>
    /// The title goes separately as well, so an e-mail of the notification can use it as subject.
    /// </summary>
    private MessageNotificationData CreateDocumentNotificationData(string localizationName, string title, string message, double totalEmployees, bool isGeneralDocument, string status, UserInfo userInfo)
    {
        // Title and message become format arguments {0} and {1} of the localization entry. For
        // example, L(key, "Policy", "Review it") formats with those two strings in that order.
        var data = new MessageNotificationData(L(localizationName, title, message));
        data["Title"] = title;
        // totalEmployees is stored as a double, so anyone reading it back gets a floating-point
        // value even for whole counts.
        data["TotalEmployees"] = totalEmployees;
        data["IsGeneralDocument"] = isGeneralDocument;
        data["Status"] = status;
        // status and userInfo may be null, because the overloads default them to null. Null values
        // are stored as they are.
        data["UserInfo"] = userInfo;
        return data;
    }
    
    /// <summary>
    /// Targets the tenant through tenantIds rather than userIds, so delivery goes to users of that
    /// tenant who subscribed to this notification.
    /// </summary>
    public async Task NewTenantRegisteredAsync(Tenant tenant)
    {
        await _notificationPublisher.PublishAsync(
            AppNotificationNames.NewTenantRegistered,
            new MessageNotificationData(
                L("NewTenantRegisteredNotificationMessage", tenant.TenancyName)),
            severity: NotificationSeverity.Info,
            tenantIds: new int?[] { tenant.Id }
        );
    }

    /// <summary>
    /// Carries the binary object id of the prepared data in a dedicated data type, at Success
    /// severity.
    /// </summary>
    public async Task GdprDataPrepared(UserIdentifier user, Guid binaryObjectId)
    {
        await _notificationPublisher.PublishAsync(
            AppNotificationNames.GdprDataPrepared,
            new GdprDataPreparedNotificationData(binaryObjectId),
            severity: NotificationSeverity.Success,
            userIds: new[] { user }
        );
    }

    #region send message

    /// <summary>
    /// The string is sent as given, with no localization.
    /// </summary>
    public async Task SendMessageAsync(UserIdentifier user, string message, NotificationSeverity severity = NotificationSeverity.Info)
    {
        await _notificationPublisher.PublishAsync(
            AppNotificationNames.SimpleMessage,
            new MessageNotificationData(message),
            severity: severity,
            userIds: new[] { user });
    }

    public Task SendMessageAsync(UserIdentifier user, LocalizableString localizableMessage, IDictionary<string, object> localizableMessageData = null, NotificationSeverity severity = NotificationSeverity.Info)
    {
        return SendNotificationAsync(AppNotificationNames.SimpleMessage, user, localizableMessage, localizableMessageData, severity);
    }

    /// <summary>
    /// Builds data that holds the LocalizableString instead of translated text, then copies any
    /// extra values in as named properties. There is only one recipient.
    /// </summary>
    protected async Task SendNotificationAsync(string notificationName, UserIdentifier user, LocalizableString localizableMessage, IDictionary<string, object> localizableMessageData = null, NotificationSeverity severity = NotificationSeverity.Info)
    {
        var data = new LocalizableMessageNotificationData(localizableMessage);
        // The extra data is optional; when it is null, only the message is published.
        if (localizableMessageData != null)
        {
            foreach (var pair in localizableMessageData)
            {
                data[pair.Key] = pair.Value;
            }
        }

        await _notificationPublisher.PublishAsync(notificationName, data, severity: severity, userIds: new[] { user });
    }

    #endregion

    #region tenant and edition

    public Task TenantsMovedToEdition(UserIdentifier user, string sourceEditionName, string targetEditionName)
    {
        // The edition names go in as the SourceEditionName and TargetEditionName properties, and
        // the message comes from the application's localization source.
        return SendMessageAsync(user,
            new LocalizableString("TenantsMovedToEditionNotificationMessage", ComplianceConsts.LocalizationSourceName),
            new Dictionary<string, object> { { "SourceEditionName", sourceEditionName }, { "TargetEditionName", targetEditionName } },
            NotificationSeverity.Info);
    }

    public Task<TResult> TenantsMovedToEdition<TResult>(UserIdentifier user, int sourceEditionId, int targetEditionId)
    {
        // The edition ids are turned into their decimal strings (for example, 3 becomes "3") and
        // passed in as the names.
        return TenantsMovedToEdition(user, sourceEditionId.ToString(), targetEditionId.ToString())
            .ContinueWith(task =>
            {
                // GetResult rethrows the original exception of a failed send instead of wrapping
                // it in AggregateException.
                task.GetAwaiter().GetResult();
                // The result is always default, for example null for a reference TResult or 0 for
                // int. The send itself produces no value.
                return default(TResult);
            });
    }

    #endregion

    #region import users

    /// <summary>
    /// Sends the file token, type and name at Warn severity. SomePersonsCouldntBeImported below
    /// differs only in the notification name.
    /// </summary>
    public Task SomeUsersCouldntBeImported(UserIdentifier user, string fileToken, string fileType, string fileName)
    {
        return _notificationPublisher.PublishAsync(
            AppNotificationNames.DownloadInvalidImportUsers,
            new FileImportedNotification(fileToken, fileType, fileName),
            severity: NotificationSeverity.Warn,
            userIds: new[] { user });
    }

    #endregion

    #region import persons

    public Task SomePersonsCouldntBeImported(UserIdentifier user, string fileToken, string fileType, string fileName)
    {
        return _notificationPublisher.PublishAsync(
            AppNotificationNames.DownloadInvalidImportPersons,
            new FileImportedNotification(fileToken, fileType, fileName),
            severity: NotificationSeverity.Warn,
            userIds: new[] { user });
    }

    #endregion
}
