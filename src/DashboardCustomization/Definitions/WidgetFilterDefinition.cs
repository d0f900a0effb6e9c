/*
 * Identifies a widget filter by an id and a name.
 */
namespace Peltafen.Compliance.DashboardCustomization.Definitions
{
    public class WidgetFilterDefinition
    {
        public string Id { get; }
        public string Name { get; }
    }
}
