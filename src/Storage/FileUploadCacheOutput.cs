/*
 * Adds a FileToken string to ABP's ErrorInfo error fields.
 */
using Abp.Web.Models;

namespace Peltafen.Compliance.Storage
{
    public class FileUploadCacheOutput : ErrorInfo
    {
        public string FileToken { get; set; }
    }
}
