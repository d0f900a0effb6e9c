/*
 * Registers one notification definition, RemoteWorkerREBDActivate, with ABP's notification
 * definition manager.
 */
using Abp.Notifications;

namespace Peltafen.Compliance.Notifications;

public class AppNotificationProvider : NotificationProvider
{
    public override void SetNotifications(INotificationDefinitionContext context)
    {
        context.Manager.Add(new NotificationDefinition("RemoteWorkerREBDActivate"));
    }
}
