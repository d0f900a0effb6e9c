/*
 * A string-keyed row in table Flag whose Value holds up to 128 characters.
 */
using Abp.Domain.Entities;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.Internals
{
    [Table("Flag")]
    public class Flag:Entity<string>
    {
        [MaxLength(128)]
        public string Value { get; set; }
    }
}
