/*
 * Named parameter owned by a regulation type, stored in Parametrization.RegulationParameter with
 * ABP soft delete.
 */
using Abp.Domain.Entities;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.Parameterization
{
    [Table("Parametrization.RegulationParameter")]
    public class RegulationParameter : Entity<long>, ISoftDelete
    {
        [MaxLength(256)]
        public virtual string Name { get; set; }
        /// <summary>
        /// The navigation is called Regulation, but its key is RegulationTypeId, which the
        /// attribute ties to it explicitly.
        /// </summary>
        [ForeignKey("RegulationTypeId")]
        public virtual RegulationType Regulation { get; set; }
        public virtual long RegulationTypeId { get; set; }
        public virtual bool IsDeleted { get; set; }
    }
}
