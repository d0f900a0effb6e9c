/*
 * Entity for one answer option of a test question, stored in Document_TestAnswer and tied to its
 * question by QuestionId; IsCorrect marks a right answer.
 */
using Abp.Domain.Entities.Auditing;
using Castle.Core.Resource;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.Documents{
    [Table("Document_TestAnswer")]
    public class DocumentTestAnswerDefinition : FullAuditedEntity<long>
    {
        [ForeignKey("QuestionId")]
        public virtual DocumentTestQuestionDefinition Question { get; set; }
        public virtual long QuestionId { get; set; }
        [Required]
        public virtual string Answer { get; set; }
        [Required]
        public virtual bool IsCorrect { get; set; }

    }
}
