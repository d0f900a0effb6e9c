/*
 * Entity for a category of documents, stored in Document_Type with a name of at most 32
 * characters; the name appears in notification titles, and Users decides who is notified.
 */
using Peltafen.Compliance.Authorization.Users;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.Documents
{
    [Table("Document_Type")]
    public class DocumentType : FullAuditedEntity<long>, IMayHaveTenant
    {
        /// <summary>
        /// Null marks a host-level type under ABP's IMayHaveTenant filtering.
        /// </summary>
        public int? TenantId { get; set; }

        [Required]
        [MaxLength(32)]
        public virtual string Name { get; set; }

        [MaxLength(256)]
        public virtual string Description { get; set; }

        [Required]
        public virtual bool IsValidationDouble { get; set; }

        public virtual bool? UseAsDefaultInNewTenants { get; set; }

        public virtual List<UserDocumentType> Users { get; set; }

        public string Module { get; set; }
    }
}
