/*
 * Places a widget filter by id, with its width, height and X and Y position each held as a byte,
 * so limited to 0–255.
 */
namespace Peltafen.Compliance.DashboardCustomization
{
    public class WidgetFilter
    {
        public string WidgetFilterId { get; set; }

        public byte Height { get; set; }

        public byte Width { get; set; }

        public byte PositionX { get; set; }

        public byte PositionY { get; set; }
    }
}
