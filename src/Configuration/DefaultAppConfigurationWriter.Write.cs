/*
 * Sets one configuration value in the appsettings.json beside the application's binaries and makes
 * it visible through the shared configuration root. The key's ':'-separated sections name nested
 * JSON objects, which are created when missing; the file is read, changed and rewritten under a
 * per-instance lock, then the root is reloaded.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Peltafen.Compliance.Configuration
{
    public partial class DefaultAppConfigurationWriter
    {
        private readonly IAppConfigurationAccessor _appConfigurationAccessor;
        private readonly object _syncObj = new object();

        public DefaultAppConfigurationWriter(IAppConfigurationAccessor appConfigurationAccessor)
        {
            _appConfigurationAccessor = appConfigurationAccessor;
        }

        /// <summary>
        /// Writes into the appsettings.json that <see cref="DefaultAppConfigurationAccessor"/>
        /// reads, creating the file and missing sections, then reloads that configuration so the
        /// new value is seen at once.
        /// </summary>
        public void Write(string key, string value)
        {
            var filePath = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
            // "Zoho:OAuthToken" splits into "Zoho" and "OAuthToken"; a key without ':' is written
            // at the top level.
            var sections = key.Split(ConfigurationPath.KeyDelimiter);

            lock (_syncObj)
            {
                var root = File.Exists(filePath) ? JObject.Parse(File.ReadAllText(filePath)) : new JObject();
                var node = root;
                foreach (var section in sections.Take(sections.Length - 1))
                {
                    // A value on the path that is not an object is replaced by an empty object,
                    // and that value is lost.
                    if (!(node[section] is JObject child))
                    {
                        child = new JObject();
                        node[section] = child;
                    }

                    node = child;
                }

                node[sections.Last()] = value;
                // The whole file is rewritten indented, so comments in the previous file are not
                // kept.
                File.WriteAllText(filePath, root.ToString(Formatting.Indented));
            }

            _appConfigurationAccessor.Configuration.Reload();
            Logger?.Info($"Configuration key {key} written to {filePath}.");
        }
    }
}
