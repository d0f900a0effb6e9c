/*
 * Links one selected answer definition to its user test through a foreign key named UserTestId.
 */
using Abp.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.Documents
{
    [Table("Document_UserTestAnswerSelected")]
    public class UserTestAnswerSelected : Entity<long>
    {
        [ForeignKey("UserTestId")]
        public virtual UserTest UserTest { get; set; }
        public virtual DocumentTestAnswerDefinition AnswerSelected { get; set; }
    }
}
