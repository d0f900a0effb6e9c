using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;


namespace Peltafen.Compliance.Documents
{
    /// <summary>
    /// Soft-deleted through FullAuditedEntity, so deleted rows remain with IsDeleted set.
    /// </summary>
    [Table("Document_Definition")]
    public class DocumentDefinition : FullAuditedEntity<long>, IMayHaveTenant
    {
        /// <summary>
        /// Name is required and capped at 215 characters, while Description is capped at 256.
        /// </summary>
        [Required]
        [MaxLength(215)]
        public string Name { get; set; }

        [Required]
        public virtual int Version { get; set; }

        [MaxLength(256)]
        public virtual string Description { get; set; }

        [Required]
        public virtual DateTime EffectiveDate { get; set; }

        /// <summary>
        /// TypeId is the foreign key column behind DocumentType. Either can be set.
        /// </summary>
        [ForeignKey("TypeId")]
        public virtual DocumentType DocumentType { get; set; }
        public virtual long TypeId { get; set; }

        public virtual int? TenantId { get; set; }

        public virtual string UrlOpen { get; set; }
        public virtual DateTime? LastRequestUrlOpen { get; set; }

        public virtual string UrlEdit { get; set; }
        public virtual DateTime? LastRequestUrlEdit { get; set; }

        public virtual string UrlDelete { get; set; }
        public virtual DateTime? LastRequestUrlDelete { get; set; }

        /// <summary>
        /// Guid identifier, separate from the long primary key Id.
        /// </summary>
        public virtual Guid? DocumentId { get; set; }

        public virtual long? LastEditorUserId { get; set; }
        public virtual long ? LastPublisherUserId { get; set; }
        public virtual DateTime? LastPublishedDate { get; set; }
        public virtual long ? LastValidatorUserId { get; set; }
        public virtual DateTime? LastValidationDate { get; set; }
        public virtual int UsersNotified { get; set; }
        public virtual DateTime? LastDocumentSavedDate { get; set; }
        public virtual DocumentDefinitionStatus Status { get; set; }
    }
}
