/*
 * Join entity in Document_Distribution_Ou that links a document definition to an organization unit
 * id. Both ids are required, and only the document side has a navigation property.
 */
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
namespace Peltafen.Compliance.Documents
{
    [Table("Document_Distribution_Ou")]
    public class DocumentDistributionOu : FullAuditedEntity<long>
    {
        [Required]
        public virtual long OrganizationUnitId { get; set; }

        [ForeignKey("DocumentId")]
        public virtual DocumentDefinition Document { get; set; }

        [Required]
        public virtual long DocumentId { get; set; }
    }
}
