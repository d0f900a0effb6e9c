/*
 * Maps an input value to a stored option value for one column of a repository, per tenant.
 */
using Abp.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.Data.Capture
{
    [Table("RepositoryColumnOptionsMappings", Schema = "Data")]
    [Index(nameof(InputValue), nameof(Value), nameof(ColumnName), nameof(RepositoryName), nameof(TenantId), IsUnique = true, Name = "UK_RepositoryColumnOptionsMappings")]
    public class RepositoryColumnOptionsMappings : Entity<long>
    {
        [Required]
        [MaxLength(128)]
        public string RepositoryName { get; set; }

        [Required]
        [MaxLength(128)]
        public string ColumnName { get; set; }

        [Required]
        [MaxLength(128)]
        public string Value { get; set; }

        [Required]
        [MaxLength(128)]
        public string InputValue { get; set; }

        [Required]
        public int TenantId { get; set; }
    }
}
