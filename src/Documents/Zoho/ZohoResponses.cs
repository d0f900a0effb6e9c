namespace Peltafen.Compliance.Documents.Zoho
{
    // Shapes of the Zoho answers the callers read; member names are those of the JSON.

    public class ZohoDocumentSession
    {
        public string url { get; set; }
        public string session_id { get; set; }
    }

    public class ZohoWorkDriveUploadResult
    {
        public ZohoWorkDriveUploadData data { get; set; }
    }

    public class ZohoWorkDriveUploadData
    {
        public ZohoWorkDriveUploadAttributes attributes { get; set; }
    }

    public class ZohoWorkDriveUploadAttributes
    {
        public string resource_id { get; set; }
    }
}
