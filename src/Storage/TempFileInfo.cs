/*
 * Name, type and bytes of a file, which TempFileCacheManager caches under a token.
 */
namespace Peltafen.Compliance.Storage
{
    public class TempFileInfo
    {
        public string FileName { get; set; }
        public string FileType { get; set; }
        public byte[] File { get; set; }
    }
}
