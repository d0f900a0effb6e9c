/*
 * Describes a widget: its id and name, the multi-tenancy side it serves, the permissions it needs,
 * the widget filters it uses and a description.
 */
using Abp.MultiTenancy;
using System.Collections.Generic;

namespace Peltafen.Compliance.DashboardCustomization.Definitions
{
    public class WidgetDefinition
    {
        public string Id { get; }
        public string Name { get;}
        public MultiTenancySides Side { get;}
        public List<string> Permissions { get; }
        public List<string> UsedWidgetFilters { get; }
        public string Description { get; }
    }
}
