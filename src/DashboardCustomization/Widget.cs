/*
 * Places a widget on a page by id, with its size and position each held as a byte from 0 to 255.
 */
namespace Peltafen.Compliance.DashboardCustomization
{
    public class Widget
    {
        public string WidgetId { get; set; }

        public byte Height { get; set; }

        public byte Width { get; set; }

        public byte PositionX { get; set; }

        public byte PositionY { get; set; }
    }
}
