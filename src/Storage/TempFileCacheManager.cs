using Abp.Dependency;

namespace Peltafen.Compliance.Storage
{
    /// <summary>
    /// Callers must handle a null result from both getters.
    /// </summary>
    public class TempFileCacheManager : ITempFileCacheManager, ITransientDependency
    {
        public void SetFile(string token, byte[] content)
        {
        }

        /// <summary>
        /// Always returns null, whatever token was set.
        /// </summary>
        public byte[] GetFile(string token)
        {
            return null;
        }

        public void SetFile(string token, TempFileInfo info)
        {
        }

        public TempFileInfo GetFileInfo(string token)
        {
            return null;
        }
    }
}
