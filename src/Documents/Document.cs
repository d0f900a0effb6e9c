/*
 * Entity stored in Document_Document that ties one user to a document definition. It carries the
 * user's status for that document, a due date, a test-completion flag and the user's test records,
 * and it may belong to a tenant.
 */
using System;
using System.Collections.Generic;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.Documents
{
    [Table("Document_Document")]
    public class Document : FullAuditedEntity<long>, IMayHaveTenant
    {
        public int? TenantId { get; set; }
        public virtual DocumentDefinition DocumentDefinition { get; set; }
        /// <summary>
        /// Read-only alias of DocumentDefinition with no column of its own.
        /// </summary>
        [NotMapped]
        public DocumentDefinition Definition => DocumentDefinition;
        public long UserId { get; set; }
        public virtual ICollection<UserTest> UserTests { get; set; }
        public virtual DocumentStatus Status { get; set; }
        public virtual bool CompleteTest { get; set; }
        public virtual DateTime DueDate { get; set; }
    }
}
