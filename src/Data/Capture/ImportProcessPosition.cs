/*
 * Records the last imported position, as a long, for one file within one import execution.
 */
using Abp.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.Data.Capture
{
    [Table("ImportProcessPosition", Schema = "Data")]
    public class ImportProcessPosition : Entity<long>
    {
        [Required]
        [MaxLength(128)]
        public string ExecutionId { get; set; }

        [Required]
        [MaxLength(1024)]
        public string FullFileName { get; set; }

        /// <summary>
        /// A long cannot be null, so a position that was never set is saved as 0.
        /// </summary>
        [Required]
        public long LastImportedPosition { get; set; }
    }
}
