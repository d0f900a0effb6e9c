using Abp.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.Documents
{
    /// <summary>
    /// A characteristic of a document definition; ExternalRecordId is the id of its record in Zoho Creator.
    /// </summary>
    [Table("Document_Characteristic")]
    public class DocumentCharacteristic : Entity<long>
    {
        [ForeignKey("DocumentDefinitionId")]
        public virtual DocumentDefinition DocumentDefinition { get; set; }

        public virtual long DocumentDefinitionId { get; set; }

        public virtual long ExternalRecordId { get; set; }
    }
}
