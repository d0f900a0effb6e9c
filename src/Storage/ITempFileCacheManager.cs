/*
 * Declares storing and reading byte arrays or TempFileInfo values under a string token.
 */
namespace Peltafen.Compliance.Storage
{
    public interface ITempFileCacheManager
    {
        void SetFile(string token, byte[] content);

        byte[] GetFile(string token);

        void SetFile(string token, TempFileInfo info);

        TempFileInfo GetFileInfo(string token);
    }
}
