/*
 * Defines a soft-deletable entity in the Commons.Descriptive table: a description with a risk
 * level from 0 to 5, filed under a partition key for one tenant.
 */
using Abp.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.Commons
{
    [Table("Descriptive", Schema = "Commons")]
    [Index(nameof(Description), nameof(PartitionKey), nameof(TenantId), IsUnique = true, Name = "UK_Descriptive")]
    public class Descriptive : Entity<long>, ISoftDelete
    {
        [Required]
        [MaxLength(3072)]
        public string Description { get; set; }

        [Required]
        [Range(0, 5)]
        public int RiskLevel { get; set; }

        [Required]
        [MaxLength(128)]
        public string PartitionKey { get; set; }

        [Required]
        [Range(1, int.MaxValue)]
        public int TenantId { get; set; }

        public bool IsDeleted { get; set; }

    }
}
