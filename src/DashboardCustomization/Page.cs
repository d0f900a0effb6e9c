/*
 * One dashboard page, with an id, a name and the widgets placed on it.
 */
using System.Collections.Generic;

namespace Peltafen.Compliance.DashboardCustomization
{
    public class Page
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public List<Widget> Widgets { get; set; }
    }
}
