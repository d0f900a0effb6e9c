/*
 * Entity for a test question on a document, stored in Document_TestQuestion; it refers to its
 * document only by DocumentId and owns its answer options through Answers.
 */
using Abp.Domain.Entities.Auditing;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.Documents
{
    [Table("Document_TestQuestion")]
    public class DocumentTestQuestionDefinition : FullAuditedEntity<long>
    {
        [Required]
        public virtual string Question { get; set; }
        [Required]
        public virtual long DocumentId { get; set; }
        public virtual ICollection<DocumentTestAnswerDefinition> Answers { get; set; }
    }
}
