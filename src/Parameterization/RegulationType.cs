/*
 * Regulation type defined per country in Parametrization.RegulationType, with ABP soft delete and
 * the collection of parameters that belong to it.
 */
using Abp.Domain.Entities;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Peltafen.Compliance.Parameterization.Geo;

namespace Peltafen.Compliance.Parameterization
{
    [Table("Parametrization.RegulationType")]
    public class RegulationType : Entity<long>, ISoftDelete
    {
        [MaxLength(256)]
        public virtual string Name { get; set; }
        /// <summary>
        /// Inverse side of RegulationParameter.Regulation: it holds the parameter rows whose
        /// RegulationTypeId equals this row's Id.
        /// </summary>
        public virtual ICollection<RegulationParameter> RegulationParameters { get; set; }
        [ForeignKey("CountryId")]
        public virtual Country Country { get; set; }
        public virtual long CountryId { get; set; }
        public virtual bool IsDeleted { get; set; }
    }
}
