/*
 * Contract of the application's notifier, with one method per notification it publishes. It covers
 * user lifecycle, tenant registration, GDPR data, imports, edition moves and the document publish
 * and validate workflow. Recipients are passed as UserIdentifier values, singly, as arrays or as
 * lists, depending on the method.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp;
using Abp.Domain.Entities;
using Abp.Localization;
using Abp.Notifications;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Documents;
using Peltafen.Compliance.MultiTenancy;

namespace Peltafen.Compliance.Notifications;

public interface IAppNotifier
{
    Task WelcomeToTheApplicationAsync(User user);

    Task NewUserRegisteredAsync(User user);

    Task NewUserCreatedAsync(User user);

    Task UserDeletedAsync(User userDeleted, User user);

    Task NewDocumentPublishedAsync(DocumentDefinition documentDefinition, UserIdentifier[] users);

    Task DocumentReadyForValidateAsync(DocumentDefinition documentDefinition, UserIdentifier[] users);

    /// <summary>
    /// Besides the recipients, takes the rejecting user's full name and the rejection date.
    /// </summary>
    Task DocumentValidationRejectedAsync(DocumentDefinition documentDefinition, UserIdentifier[] users, string rejectUserFullName, DateTime rejectDate);

    Task DocumentReadyForPublishAsync(DocumentDefinition documentDefinition, UserIdentifier[] users);

    /// <summary>
    /// Recipients here are the publishers; reader is passed as a plain string.
    /// </summary>
    Task DocumentExpiredAsync(Document document, UserIdentifier[] publishers, string reader);

    /// <summary>
    /// Takes no recipients, unlike the DocumentNeedsToBePublished and DocumentNeedsValidation
    /// methods below.
    /// </summary>
    Task DocumentMetadataUpdated(string title, string message, double totalEmployees, bool isGeneralDocument, EntityIdentifier entityIdentifier, NotificationSeverity severity, string status, UserInfo userInfo);

    /// <summary>
    /// Single-recipient overload. Severity defaults to Info, and status and userInfo default to
    /// null.
    /// </summary>
    Task DocumentNeedsToBePublished(UserIdentifier user, string title, string message, double totalEmployees, bool isGeneralDocument, EntityIdentifier entityIdentifier, NotificationSeverity severity = NotificationSeverity.Info, string status = null, UserInfo userInfo = null);

    /// <summary>
    /// Same notice for a list of recipients, with the same defaults.
    /// </summary>
    Task DocumentNeedsToBePublished(List<UserIdentifier> users, string title, string message, double totalEmployees, bool isGeneralDocument, EntityIdentifier entityIdentifier, NotificationSeverity severity = NotificationSeverity.Info, string status = null, UserInfo userInfo = null);

    Task DocumentNeedsValidation(List<UserIdentifier> users, string title, string message, double totalEmployees, bool isGeneralDocument, EntityIdentifier entityIdentifier, NotificationSeverity severity = NotificationSeverity.Info, string status = null, UserInfo userInfo = null);

    Task NewMessage(string title, string message, NotificationSeverity severity, EntityIdentifier entityIdentifier, UserIdentifier user, string status);

    Task NewTenantRegisteredAsync(Tenant tenant);

    Task GdprDataPrepared(UserIdentifier user, Guid binaryObjectId);

    Task SendMessageAsync(UserIdentifier user, string message, NotificationSeverity severity = NotificationSeverity.Info);

    /// <summary>
    /// Localizable variant: a LocalizableString plus optional named values, with severity
    /// defaulting to Info.
    /// </summary>
    Task SendMessageAsync(UserIdentifier user, LocalizableString localizableMessage, IDictionary<string, object> localizableMessageData = null, NotificationSeverity severity = NotificationSeverity.Info);

    /// <summary>
    /// Two forms of the edition-move notice: by edition names, or by edition ids with a result type
    /// chosen by the caller.
    /// </summary>
    Task TenantsMovedToEdition(UserIdentifier user, string sourceEditionName, string targetEditionName);

    Task<TResult> TenantsMovedToEdition<TResult>(UserIdentifier user, int sourceEditionId, int targetEditionId);

    /// <summary>
    /// The user and person import-failure notices take the same file token, type and name.
    /// </summary>
    Task SomeUsersCouldntBeImported(UserIdentifier user, string fileToken, string fileType, string fileName);

    Task SomePersonsCouldntBeImported(UserIdentifier user, string fileToken, string fileType, string fileName);
}
