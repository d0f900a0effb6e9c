/*
 * Input for GridConfigManager.Update. Id selects the row, and only the name, GridData and
 * GridGroupState are applied; the Shared and GridID values are accepted but ignored there.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Peltafen.Compliance.Grids;

namespace Peltafen.Compliance.Grids
{
    public class GridConfigUpdate : Entity<long>, IGridConfig
    {
        [Required]
        [MaxLength(256)]
        public string GridConfigName { get; set; }

        public string GridData { get; set; }
        public string GridGroupState { get; set; }

        [Required]
        public bool Shared { get; set; }

        public string GridID { get; set; }
    }
}
