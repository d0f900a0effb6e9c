/*
 * Per-country IVA condition lookup stored in Parametrization.IvaCondition with ABP soft delete.
 */
using Abp.Domain.Entities;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Peltafen.Compliance.Parameterization.Geo;

namespace Peltafen.Compliance.Parameterization
{
    [Table("Parametrization.IvaCondition")]
    public class IvaCondition : Entity<long>, ISoftDelete
    {
        [MaxLength(256)]
        public virtual string Name { get; set; }
        /// <summary>
        /// The attribute names CountryId as the key column behind this navigation, so both must
        /// refer to the same country.
        /// </summary>
        [ForeignKey("CountryId")]
        public virtual Country Country { get; set; }
        public virtual long CountryId { get; set; }
        public virtual bool IsDeleted { get; set; }
    }
}
