using Newtonsoft.Json;

namespace Peltafen.Compliance.Grids
{
    /// <summary>
    /// Model for serializing a column configuration
    /// </summary>
    public class GridConfigColumnDto
    {
        /// <summary>
        /// Column Id
        /// </summary>
        public string colId { get; set; }
        /// <summary>
        /// Width in pixels
        /// </summary>
        public long width { get; set; }
        /// <summary>
        /// Is hidden?
        /// </summary>
        public bool hide { get; set; }
        /// <summary>
        /// sort state: empty, 'asc' or 'desc'
        /// </summary>
        public string sort { get; set; }
        /// <summary>
        /// Index series
        /// </summary>
        public int? sortIndex { get; set; }
        /// <summary>
        /// Pinned state: empty, 'left' or 'right'
        /// </summary>
        public string pinned { get; set; }

        /// <summary>
        /// GetColumns uses default System.Text.Json options, which match names case-sensitively, so
        /// these property names must equal the stored JSON keys exactly.
        /// </summary>
        public string ColName { get; set; }

        public string HeaderName { get; set; }

        /// <summary>
        /// Both serializers skip this property, so GetColumns always leaves it null.
        /// </summary>
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public string RealColName { get; set; }
    }
}
