using System.Threading.Tasks;

namespace Peltafen.Compliance.Documents.Zoho
{
    /// <summary>
    /// Talks to Zoho: Creator keeps the document records, Writer edits and exports the documents,
    /// WorkDrive keeps the uploaded files.
    /// </summary>
    public interface IZohoApiIntegratorService
    {
        Task<string> CreateDocument(string saveUrl, DocumentDefinition document, string lang = "es");

        Task<string> EditDocument(string saveUrl, DocumentDefinition document, string lang = "es");

        Task<string> ReadDocument(DocumentDefinition document, string lang = "es");

        /// <summary>
        /// Returns the query text to append to the document's embed URL to open it read-only.
        /// </summary>
        Task<string> GetDocumentReadToken(string url, string lang = "es");

        Task<ZohoDocumentSession> GetDocumentSession(string writerId, string userId, string lang = "es");

        Task<string> AddDocumentValidator(long documentDefinitionId, string userId);

        /// <summary>
        /// Format is "WORD", "PDF" or a Writer export format name such as "docx".
        /// </summary>
        Task<byte[]> DownloadExportedDocument(string documentId, string format);

        /// <summary>
        /// Replaces every occurrence of the placeholder in the text of a .docx file.
        /// </summary>
        Task<byte[]> ReplaceWordTextProperty(string placeholder, string value, byte[] file);

        Task<ZohoWorkDriveUploadResult> UploadFileToZohoWorkDrive(byte[] file, string fileName);

        /// <summary>
        /// Imports an uploaded WorkDrive file as a Writer document and returns its embed URL.
        /// </summary>
        Task<string> ImportDocumentFileToZoho(string resourceId, string documentName, string userId, bool newVersion, string comment, string lang = "es");
    }
}
