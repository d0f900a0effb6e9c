/*
 * Records a user's answer to one document test question: the answers they selected and a nullable
 * flag for whether they got it right.
 */
using Abp.Domain.Entities;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.Documents
{
    [Table("Document_UserTest")]
    public class UserTest : Entity<long>
    {
        public virtual DocumentTestQuestionDefinition DocumentTestQuestionDefinition { get; set; }
        public virtual ICollection<UserTestAnswerSelected> AnwsersSelected { get; set; }
        public virtual bool? GotItRight { get; set; }
    }
}
