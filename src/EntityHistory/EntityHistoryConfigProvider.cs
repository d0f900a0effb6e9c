/*
 * Builds the entity history settings sent to the client under the key enabledEntities. It checks
 * each tracked type against the auditing selectors from startup configuration and lists the full
 * names of the types any selector accepts. History counts as enabled only when at least one type
 * matched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Abp.Configuration;
using Abp.Configuration.Startup;
using Abp.Reflection.Extensions;
using Peltafen.Compliance.EntityHistory;

namespace Peltafen.Compliance.EntityHistory
{
    public class EntityHistoryConfigProvider : ICustomConfigProvider
    {
        public Dictionary<string, object> GetConfig(CustomConfigProviderContext customConfigProviderContext)
        {
            var auditingSelectors = customConfigProviderContext.IocResolver.Resolve<IAbpStartupConfiguration>()
                .Auditing.Selectors;

            var enabledEntities = new List<string>();
            foreach (var type in EntityHistoryHelper.TrackedTypes)
            {
                // One matching selector is enough. With no selectors configured, no type is listed
                // and IsEnabled comes out false.
                if (auditingSelectors.Any(s => s.Predicate(type)))
                {
                    enabledEntities.Add(type.FullName);
                }
            }

            return new Dictionary<string, object>
            {
                {"enabledEntities", new EntityHistoryUiSetting
                {
                    IsEnabled = enabledEntities.Count > 0,
                    EnabledEntities = enabledEntities
                }}
            };
        }
    }
}
