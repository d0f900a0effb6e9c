/*
 * Exercises the application's notifier end to end. Each test publishes notifications inside a unit
 * of work for a tenant, then reads back what was stored for each user and compares the text with
 * the localization source. The constructor seeds one tenant with two users and then sets the
 * session tenant, so later resolved code runs as that tenant. Distribution that ABP queues as a
 * background job is forced by calling the job manager's non-public work method, and mail is
 * observed through an SMTP receiver that is disposed with the test class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Localization;
using Abp.Localization.Sources;
using Abp.Notifications;
using Abp.RealTime;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Documents;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.Notifications;
using Peltafen.Compliance.Stubs.Smtp;
using Xunit;

namespace Peltafen.Compliance.Tests
{
    public class NotificationTests : ComplianceTestBase
    {
        /// <summary>
        /// Collects mail sent during a test; only the offline-user test points the mail settings at
        /// it.
        /// </summary>
        private readonly SmtpReceiver _smtp = new SmtpReceiver();
        private readonly Tenant _tenant;
        private readonly User _ana, _bob;

        /// <summary>
        /// Tenant and users are each created in a committed unit of work of their own, so later
        /// units of work can read them; the session tenant is only set once seeding is done.
        /// </summary>
        public NotificationTests()
        {
            _tenant = NewTenant("acme");
            _ana = NewUser(_tenant.Id, "ana");
            _bob = NewUser(_tenant.Id, "bob");
            AbpSession.TenantId = _tenant.Id;
        }

        public override void Dispose()
        {
            _smtp.Dispose();
            base.Dispose();
        }

        private IAppNotifier Notifier => Resolve<IAppNotifier>();

        private ILocalizationSource Texts => Resolve<ILocalizationManager>().GetSource(ComplianceConsts.LocalizationSourceName);

        /// <summary>
        /// Inserts as host, with a null tenant, and blocks on the task; InsertAndGetIdAsync fills
        /// tenant.Id, which NewUser and the session tenant then use.
        /// </summary>
        private Tenant NewTenant(string name)
        {
            var tenant = new Tenant(name, name + " Inc");
            WithUnitOfWorkAsync(null, () => Resolve<IRepository<Tenant>>().InsertAndGetIdAsync(tenant)).GetAwaiter().GetResult();
            return tenant;
        }

        /// <summary>
        /// Creates the user inside the given tenant's unit of work. Normalized names are set before
        /// CreateAsync, and a failed identity result fails the test at once instead of returning an
        /// unsaved user.
        /// </summary>
        private User NewUser(int tenantId, string name)
        {
            var user = new User { TenantId = tenantId, UserName = name, Name = name, Surname = "Test", EmailAddress = name + "@acme.test", IsActive = true };
            WithUnitOfWorkAsync(tenantId, async () =>
            {
                user.SetNormalizedNames();
                Assert.True((await Resolve<UserManager>().CreateAsync(user)).Succeeded);
            }).GetAwaiter().GetResult();
            return user;
        }

        /// <summary>
        /// The list is captured through the closure, since the unit-of-work helper takes an action
        /// and gives no value back; reading under the user's own tenant keeps other tenants' rows
        /// out.
        /// </summary>
        private async Task<List<UserNotification>> NotificationsOfAsync(User user)
        {
            List<UserNotification> notifications = null;
            await WithUnitOfWorkAsync(user.TenantId, async () => notifications = await Resolve<IUserNotificationManager>().GetUserNotificationsAsync(user.ToUserIdentifier()));
            return notifications;
        }

        /// <summary>The text the notification shows: its message, localized where it is a localizable one.</summary>
        private string TextOf(NotificationData data) => data switch
        {
            MessageNotificationData message => message.Message,
            LocalizableMessageNotificationData localizable => localizable.Properties.Aggregate(
                Texts.GetStringOrNull(localizable.Message.Name), (text, pair) => text.Replace("{" + pair.Key + "}", pair.Value?.ToString())),
            _ => data.GetType().Name
        };

        /// <summary>
        /// Fails the test when a key is missing, so a renamed resource key shows as a clear failure
        /// instead of a null text. Arguments go through string.Format only when given, so a text
        /// with no arguments comes back as stored; for example
        /// L("NewDocumentPublishedNotificationMessage", "Privacy") fills placeholder {0} with
        /// Privacy.
        /// </summary>
        private string L(string name, params object[] args)
        {
            var text = Texts.GetStringOrNull(name);
            Assert.True(text != null, name + " is missing from the localization source");
            return args.Length == 0 ? text : string.Format(text, args);
        }

        /// <summary>
        /// Runs the queued background jobs once by invoking the manager's non-public DoWorkAsync
        /// through reflection instead of waiting for its timer; the returned object is cast to Task
        /// so callers can await it.
        /// </summary>
        private Task RunWaitingJobsAsync() => (Task)typeof(MyBackgroundJobManager)
            .GetMethod("DoWorkAsync", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(Resolve<MyBackgroundJobManager>(), null);

        /// <summary>
        /// Calls every notifier method for ana and bob, then checks each user's stored texts
        /// against the expected ones as sorted lists: order of delivery does not matter, but each
        /// text must be stored exactly as many times as it was expected.
        /// </summary>
        [Fact]
        public async Task Every_notifier_method_stores_a_localized_notification_for_each_target_and_tenant_wide_ones_reach_subscribers_only()
        {
            var both = new[] { _ana.ToUserIdentifier(), _bob.ToUserIdentifier() };
            var definition = new DocumentDefinition { Name = "Privacy" };
            var document = new Document { DocumentDefinition = definition, DueDate = new DateTime(2030, 5, 6) };
            // Bob subscribes to the metadata update for this entity only, and the metadata update
            // below is sent about this same entity.
            var entity = new EntityIdentifier(typeof(DocumentDefinition), 7L);
            // A user in a second tenant subscribed to the same tenant-wide notification as ana;
            // the last assertion expects nothing stored for them.
            var stranger = NewUser(NewTenant("other").Id, "cy");
            var subscriptions = Resolve<INotificationSubscriptionManager>();
            await WithUnitOfWorkAsync(_tenant.Id, async () =>
            {
                await subscriptions.SubscribeAsync(_ana.ToUserIdentifier(), AppNotificationNames.NewTenantRegistered);
                await subscriptions.SubscribeAsync(_bob.ToUserIdentifier(), AppNotificationNames.DocumentMetadataUpdated, entity);
            });
            await WithUnitOfWorkAsync(stranger.TenantId, () => subscriptions.SubscribeAsync(stranger.ToUserIdentifier(), AppNotificationNames.NewTenantRegistered));

            var expected = new List<string>();
            await WithUnitOfWorkAsync(_tenant.Id, async () =>
            {
                await Notifier.NewDocumentPublishedAsync(definition, both);
                await Notifier.DocumentReadyForValidateAsync(definition, both);
                await Notifier.DocumentValidationRejectedAsync(definition, both, "Rita Roe", DateTime.Today);
                await Notifier.DocumentReadyForPublishAsync(definition, both);
                await Notifier.DocumentExpiredAsync(document, both, "Rex");
                await Notifier.DocumentNeedsToBePublished(both.ToList(), "Policy", "publish it", 3, true, entity);
                await Notifier.DocumentNeedsValidation(both.ToList(), "Policy", "validate it", 3, false, entity);
                // Texts for the methods that target both users at once. The expired text expects
                // the due date in short date form, as the third argument.
                expected.AddRange(new[]
                {
                    L("NewDocumentPublishedNotificationMessage", "Privacy"), L("DocumentReadyForValidateNotificationMessage", "Privacy"),
                    L("DocumentValidationRejectedNotificationMessage", "Privacy", "Rita Roe"), L("DocumentReadyForPublishNotificationMessage", "Privacy"),
                    L("DocumentExpiredNotificationMessage", "Privacy", "Rex", document.DueDate.ToShortDateString()),
                    L("DocumentNeedsToBePublishedNotificationMessage", "Policy", "publish it"), L("DocumentNeedsValidationNotificationMessage", "Policy", "validate it")
                });

                // The one-user methods, once for each of the two users.
                foreach (var user in new[] { _ana, _bob })
                {
                    var id = user.ToUserIdentifier();
                    await Notifier.WelcomeToTheApplicationAsync(user);
                    await Notifier.NewUserRegisteredAsync(user);
                    await Notifier.NewUserCreatedAsync(user);
                    // The expected text puts the target's user name first and cy second.
                    await Notifier.UserDeletedAsync(stranger, user);
                    await Notifier.DocumentNeedsToBePublished(id, "Memo", "one", 1, false, entity);
                    await Notifier.NewMessage("Hello", "there", NotificationSeverity.Info, entity, id, "Open");
                    // GDPR and file import data are not message data, so TextOf falls back to
                    // their type names in the expected list.
                    await Notifier.GdprDataPrepared(id, Guid.NewGuid());
                    await Notifier.SendMessageAsync(id, "plain " + user.UserName);
                    await Notifier.TenantsMovedToEdition(id, "Free", "Gold");
                    // The generic overload with numeric edition ids returns null, yet a
                    // notification is still expected with 3 and 7 in place of the edition names.
                    Assert.Null(await Notifier.TenantsMovedToEdition<object>(id, 3, 7));
                    await Notifier.SomeUsersCouldntBeImported(id, "token", "text/csv", "users.csv");
                    await Notifier.SomePersonsCouldntBeImported(id, "token", "text/csv", "persons.csv");
                }

                await Notifier.NewTenantRegisteredAsync(_tenant);
                // Tenant-wide; only bob, through his entity subscription, is expected to receive
                // it.
                await Notifier.DocumentMetadataUpdated("Policy", "changed", 3, true, entity, NotificationSeverity.Warn, "Draft", null);
            });
            // Tenant-wide publishes have no explicit user list, so ABP queues their distribution
            // as a background job; running waiting jobs here stores them before the reads below.
            await RunWaitingJobsAsync();

            foreach (var user in new[] { _ana, _bob })
            {
                // Each user expects the shared texts plus the one-user ones. NewUserRegistered
                // appears twice because both NewUserRegisteredAsync and NewUserCreatedAsync are
                // expected to produce that text. Ana alone gets the tenant registration, bob alone
                // the metadata update.
                var mine = expected.Concat(new[]
                {
                    L("WelcomeToTheApplicationNotificationMessage"), L("NewUserRegisteredNotificationMessage", user.UserName),
                    L("NewUserRegisteredNotificationMessage", user.UserName), L("UserDeletedNotificationMessage", user.UserName, "cy"),
                    L("DocumentNeedsToBePublishedNotificationMessage", "Memo", "one"), L("NewMessageNotificationMessage", "Hello", "there"),
                    nameof(GdprDataPreparedNotificationData), "plain " + user.UserName,
                    L("TenantsMovedToEditionNotificationMessage").Replace("{SourceEditionName}", "Free").Replace("{TargetEditionName}", "Gold"),
                    L("TenantsMovedToEditionNotificationMessage").Replace("{SourceEditionName}", "3").Replace("{TargetEditionName}", "7"),
                    nameof(FileImportedNotification), nameof(FileImportedNotification)
                }).Concat(user == _ana
                    ? new[] { L("NewTenantRegisteredNotificationMessage", "acme") }
                    : new[] { L("DocumentMetadataUpdatedNotificationMessage", "Policy", "changed") });

                var stored = (await NotificationsOfAsync(user)).Select(n => n.Notification).ToList();
                // Every stored notification must belong to acme, including those distributed by
                // the background job.
                Assert.All(stored, n => Assert.Equal(_tenant.Id, n.TenantId));
                Assert.Equal(mine.OrderBy(t => t), stored.Select(n => TextOf(n.Data)).OrderBy(t => t));
            }

            var own = (await NotificationsOfAsync(_ana)).Select(n => n.Notification).ToList();
            // The tenant registration must be stored under its own notification name, and the file
            // import notification must carry Warn severity.
            Assert.Equal(AppNotificationNames.NewTenantRegistered, own.Single(n => TextOf(n.Data) == L("NewTenantRegisteredNotificationMessage", "acme")).NotificationName);
            Assert.Equal(NotificationSeverity.Warn, own.First(n => n.Data is FileImportedNotification).Severity);
            // The other tenant's subscriber gets nothing, though subscribed to the same
            // notification name as ana.
            Assert.Empty(await NotificationsOfAsync(stranger));
        }

        /// <summary>
        /// Ana is registered as an online client and bob is not; both get the stored notification,
        /// but only bob is mailed.
        /// </summary>
        [Fact]
        public async Task Offline_user_gets_the_notification_by_mail_and_online_user_does_not()
        {
            await UseSmtpAsync(_smtp, "noreply@acme.test");
            // Adding a client with ana's tenant and user id is what makes her count as online.
            await Resolve<IOnlineClientManager>().AddAsync(new OnlineClient("conn-ana", "127.0.0.1", _tenant.Id, _ana.Id));

            var definition = new DocumentDefinition { Name = "Privacy" };
            await WithUnitOfWorkAsync(_tenant.Id, () => Notifier.NewDocumentPublishedAsync(definition, new[] { _ana.ToUserIdentifier(), _bob.ToUserIdentifier() }));

            var message = L("NewDocumentPublishedNotificationMessage", "Privacy");
            foreach (var user in new[] { _ana, _bob })
            {
                Assert.Equal(message, TextOf((await NotificationsOfAsync(user)).Single().Notification.Data));
            }

            var mail = Assert.Single(_smtp.Messages);
            Assert.Equal(new[] { _bob.EmailAddress }, mail.Recipients);
            Assert.Equal("noreply@acme.test", mail.From);
            Assert.Equal(L("NotificationEmailTitle"), mail.Subject);
            // The body must equal the template built by EmailRealTimeNotifier.SetTemplate for the
            // published-document name; line endings are normalized and trailing whitespace trimmed
            // so newlines added in transport do not break the match.
            Assert.Equal(
                EmailRealTimeNotifier.SetTemplate(mail.Subject, AppNotificationNames.DocumentPublished, message).ReplaceLineEndings(),
                mail.HtmlBody.ReplaceLineEndings().TrimEnd());
        }
    }
}
