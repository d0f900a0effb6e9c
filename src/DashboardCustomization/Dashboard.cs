/*
 * Describes a named dashboard as a list of pages of placed widgets.
 */
using System.Collections.Generic;

namespace Peltafen.Compliance.DashboardCustomization
{
    public class Dashboard
    {
        public string DashboardName { get; set; }

        public List<Page> Pages { get; set; }
    }
}
