/*
 * Groups the dashboard, widget and widget-filter definitions that together describe which widgets
 * and filters a dashboard may offer.
 */
using System.Collections.Generic;

namespace Peltafen.Compliance.DashboardCustomization.Definitions
{
    public class DashboardConfiguration
    {
        public List<DashboardDefinition> DashboardDefinitions { get; }
        public List<WidgetDefinition> WidgetDefinitions { get; }
        public List<WidgetFilterDefinition> WidgetFilterDefinitions { get; }
    }
}
