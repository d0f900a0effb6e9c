/*
 * Stores countries in the Parametrization.Country table, with unique names and unique SwiftCode
 * values. ISoftDelete marks rows as deleted instead of removing them, so deleted rows still hold
 * their unique values.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.Parameterization.Geo;

[Table("Parametrization.Country")]
[Index(nameof(SwiftCode), IsUnique = true)]
[Index(nameof(Name), IsUnique = true)]
public class Country : Entity<long>, ISoftDelete
{
    [Required]
    [MaxLength(256)]
    public virtual string Name { get; set; }
    
    [Required]
    [MaxLength(32)]
    public virtual string SwiftCode { get; set; }

    public virtual bool IsDeleted { get; set; }
}
