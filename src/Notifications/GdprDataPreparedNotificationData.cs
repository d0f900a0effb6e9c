/*
 * Notification payload carrying the Guid of a stored binary object, set through the constructor.
 */
using System;
using Abp.Notifications;

namespace Peltafen.Compliance.Notifications;

public class GdprDataPreparedNotificationData : NotificationData
{
    public Guid BinaryObjectId { get; set; }

    public GdprDataPreparedNotificationData(Guid binaryObjectId)
    {
        BinaryObjectId = binaryObjectId;
    }
}
