/*
 * Filter for listing grid configurations. GridID is required, with the same 32-character limit as
 * GridConfig; Shared and FilterText are optional.
 */
using System.ComponentModel.DataAnnotations;

namespace Peltafen.Compliance.Grids
{
    public class GridConfigListFilter
    {
        [Required]
        [MaxLength(32)]
        public string GridID { get; set; }
        public bool? Shared { get; set; }
        [MaxLength(256)]
        public string FilterText { get; set; }
    }
}
