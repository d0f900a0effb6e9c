/*
 * Stores states that belong to a country. The unique index on Name and CountryId lets the same
 * name appear under different countries but not twice within one. CountryId is the foreign key
 * behind the Country navigation.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.Parameterization.Geo;

[Table("Parametrization.State")]
[Index(nameof(Name), nameof(CountryId), IsUnique = true)]
public class State : Entity<long>, ISoftDelete
{
    [Required]
    [MaxLength(256)]
    public virtual string Name { get; set; }

    [ForeignKey("CountryId")]
    public virtual Country Country { get; set; }

    public virtual long CountryId { get; set; }
  
    public virtual bool IsDeleted { get; set; }
}
