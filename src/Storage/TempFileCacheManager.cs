using System;
using Abp.Dependency;
using Abp.Runtime.Caching;

namespace Peltafen.Compliance.Storage
{
    /// <summary>
    /// Callers must handle a null result from both getters: a file is kept in the cache only for a
    /// limited time after it is set.
    /// </summary>
    public class TempFileCacheManager : ITempFileCacheManager, ITransientDependency
    {
        public const string TempFileCacheName = "TempFileCacheName";

        private static readonly TimeSpan KeepTime = TimeSpan.FromMinutes(1);

        private readonly ICacheManager _cacheManager;

        public TempFileCacheManager(ICacheManager cacheManager)
        {
            _cacheManager = cacheManager;
        }

        public void SetFile(string token, byte[] content)
        {
            _cacheManager.GetCache(TempFileCacheName).Set(token, content, absoluteExpireTime: DateTimeOffset.Now.Add(KeepTime));
        }

        /// <summary>
        /// Returns null once the file has expired or when nothing was set under the token.
        /// </summary>
        public byte[] GetFile(string token)
        {
            return _cacheManager.GetCache(TempFileCacheName).GetOrDefault(token) as byte[];
        }

        public void SetFile(string token, TempFileInfo info)
        {
            _cacheManager.GetCache(TempFileCacheName).Set(token, info, absoluteExpireTime: DateTimeOffset.Now.Add(KeepTime));
        }

        public TempFileInfo GetFileInfo(string token)
        {
            return _cacheManager.GetCache(TempFileCacheName).GetOrDefault(token) as TempFileInfo;
        }
    }
}
