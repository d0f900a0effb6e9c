/*
 * Registers no dynamic entity properties: the override leaves the context untouched, so none are
 * defined.
 */
using Abp.DynamicEntityProperties;
using Abp.Localization;

namespace Peltafen.Compliance.DynamicEntityProperties
{
    public class AppDynamicEntityPropertyDefinitionProvider : DynamicEntityPropertyDefinitionProvider
    {
        public override void SetDynamicEntityProperties(IDynamicEntityPropertyDefinitionContext context)
        {
        }
    }
}
