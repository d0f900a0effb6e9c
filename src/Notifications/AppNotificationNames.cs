/*
 * Holds the string names of the application's notifications, each prefixed "App.". They cover
 * account, tenant, data export and import, document workflow and messaging events.
 */
namespace Peltafen.Compliance.Notifications;

/// <summary>
/// Names of the notifications AppNotifier publishes; subscriptions match on these exact strings.
/// </summary>
public static class AppNotificationNames
{
    /// <summary>
    /// Plain message notice, as opposed to the event-specific names below.
    /// </summary>
    public const string SimpleMessage = "App.SimpleMessage";
    public const string WelcomeToTheApplication = "App.WelcomeToTheApplication";
    public const string NewUserRegistered = "App.NewUserRegistered";
    public const string UserDeleted = "App.UserDeleted";
    public const string NewTenantRegistered = "App.NewTenantRegistered";
    public const string GdprDataPrepared = "App.GdprDataPrepared";
    /// <summary>
    /// Import-failure notices, one for users and one for persons.
    /// </summary>
    public const string DownloadInvalidImportUsers = "App.DownloadInvalidImportUsers";
    public const string DownloadInvalidImportPersons = "App.DownloadInvalidImportPersons";
    /// <summary>
    /// Document workflow notices. Renaming any value would leave subscriptions stored under the old
    /// string unmatched.
    /// </summary>
    public const string DocumentPublished = "App.DocumentPublished";
    public const string DocumentReadyForValidate = "App.DocumentReadyForValidate";
    public const string DocumentValidationRejected = "App.DocumentValidationRejected";
    public const string DocumentReadyForPublish = "App.DocumentReadyForPublish";
    public const string DocumentExpired = "App.DocumentExpired";
    public const string DocumentMetadataUpdated = "App.DocumentMetadataUpdated";
    public const string DocumentNeedsToBePublished = "App.DocumentNeedsToBePublished";
    public const string DocumentNeedsValidation = "App.DocumentNeedsValidation";
    /// <summary>
    /// Name used for direct messages between users or from the system.
    /// </summary>
    public const string NewMessage = "App.NewMessage";
}
