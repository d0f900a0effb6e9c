using System;

namespace Peltafen.Compliance.Authentication.TwoFactor
{
    /// <summary>
    /// Used to store two factor codes in the cache.
    /// </summary>
    [Serializable]
    public class TwoFactorCodeCacheItem
    {
        public const string CacheName = "AppTwoFactorCodeCache";

        /// <summary>
        /// Five minutes; under sliding expiry each cache access restarts this window.
        /// </summary>
        public static readonly TimeSpan DefaultSlidingExpireTime = TimeSpan.FromMinutes(5);

        public string Code { get; set; }
    }
}
