/*
 * Maps a city, tied to its state through StateId, into Parametrization.City with an optional zip
 * code and ABP soft delete.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.Parameterization.Geo
{
    /// <summary>
    /// The unique index on Name plus StateId lets different states share a city name but not repeat
    /// one within a state, and soft-deleted rows still count toward it.
    /// </summary>
    [Table("Parametrization.City")]
    [Index(nameof(Name), nameof(StateId), IsUnique = true)]
    public class City : Entity<long>, ISoftDelete
    {
        [Required]
        [MaxLength(256)]
        public virtual string Name { get; set; }
        [MaxLength(32)]
        public virtual string ZipCode { get; set; }
        [ForeignKey("StateId")]
        public virtual State State { get; set; }
        public virtual long StateId { get; set; }
        public virtual bool IsDeleted { get; set; }
    }
}
