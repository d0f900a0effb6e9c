/*
 * Data shape sent to the client that tells whether history is on and which entity types record it.
 */
using System.Collections.Generic;

namespace Peltafen.Compliance.EntityHistory
{
    public class EntityHistoryUiSetting
    {
        public bool IsEnabled { get; set; }

        public List<string> EnabledEntities { get; set; }
    }
}
