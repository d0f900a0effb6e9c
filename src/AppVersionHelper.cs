using System;
using System.IO;
using Abp.Reflection.Extensions;

namespace Peltafen.Compliance
{
    /// <summary>
    /// A application wide helper for version informations.
    /// </summary>
    public class AppVersionHelper
    {
        /// <summary>
        /// Gets current version of the application.
        /// </summary>
        public const string Version = "10.3.0";

        /// <summary>
        /// Gets release (last build) date of the application.
        /// </summary>
        public static DateTime ReleaseDate
        {
            get
            {
                // Derived from the assembly file's last write time on disk, so copying or touching
                // the file changes the reported date.
                return new FileInfo(typeof(AppVersionHelper).GetAssembly().Location).LastWriteTime;
            }
        }
    }
}
