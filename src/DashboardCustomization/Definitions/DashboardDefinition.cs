/*
 * Pairs a dashboard name with the string keys of the widgets it allows.
 */
using System.Collections.Generic;

namespace Peltafen.Compliance.DashboardCustomization.Definitions
{
    public class DashboardDefinition
    {
        public string Name { get; set; }
        public List<string> AvailableWidgets { get; set; }
    }
}
