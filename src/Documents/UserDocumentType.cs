/*
 * Link entity giving one user one permission on one document type; workflow code filters these
 * rows by Assignee, Reviewer or Publisher to choose recipients at each step.
 */
using Peltafen.Compliance.Authorization.Users;
using Abp.Domain.Entities.Auditing;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.Documents
{
    [Table("Document_UserDocumentType")]
    public class UserDocumentType : CreationAuditedEntity<long>
    {
        [ForeignKey("DocumentTypeId")]
        public virtual DocumentType DocumentType { get; set; }

        public virtual long DocumentTypeId { get; set; }

        [ForeignKey("UserId")]
        public virtual User User { get; set; }

        public virtual long UserId { get; set; }

        [Required]
        public virtual UserDocumentTypePermission UserDocumentTypePermission { get; set; }

    }
}
