/*
 * Persists a saved grid layout in table GridsConfig. It holds the owning user id, a required name
 * and grid id, and JSON column settings in GridData, which GridConfigManager.GetColumns reads. It
 * also holds the group state and a Shared flag, with CreationTime coming from IHasCreationTime.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Peltafen.Compliance.Authorization.Users;

namespace Peltafen.Compliance.Grids
{
    [Table("GridsConfig")]
    public class GridConfig : Entity<long>, IHasCreationTime, IGridConfig
    {
        public long CreatedById { get; set; }

        public User CreatedBy { get; set; }

        [Required]
        [MaxLength(256)]
        public string GridConfigName { get; set; }

        public string GridData { get; set; }
        public string GridGroupState { get; set; }

        [Required]
        [MaxLength(32)]
        public string GridID { get; set; }

        [Required]
        public bool Shared { get; set; }

        public DateTime CreationTime { get; set; }

        public DateTime? UpdatedTime { get; set; }
    }
}
