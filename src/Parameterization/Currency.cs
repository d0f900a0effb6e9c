/*
 * Persistence entity for a currency lookup row in Parametrization.Currency, with length-capped
 * text columns and ABP soft delete through IsDeleted.
 */
using Abp.Domain.Entities;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.Parameterization
{
    [Table("Parametrization.Currency")]
    public class Currency : Entity<long>, ISoftDelete
    {
        [MaxLength(256)]
        public virtual string Name { get; set; }
        [MaxLength(32)]
        public virtual string Symbol { get; set; }
        [MaxLength(32)]
        public virtual string IsoCode { get; set; }
        public virtual bool IsDeleted { get; set; }
    }
}
