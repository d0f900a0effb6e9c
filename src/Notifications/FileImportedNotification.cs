/*
 * Notification payload that names a file by token, type and file name, all set through the
 * constructor.
 */
using Abp.Notifications;

namespace Peltafen.Compliance.Notifications;

public class FileImportedNotification : NotificationData
{
    public string FileToken { get; set; }

    public string FileType { get; set; }

    public string FileName { get; set; }

    public FileImportedNotification(string fileToken, string fileType, string fileName)
    {
        FileToken = fileToken;
        FileType = fileType;
        FileName = fileName;
    }
}
