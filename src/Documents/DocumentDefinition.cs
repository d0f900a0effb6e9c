/*
 * Entity for one version of a document, stored in Document_Definition. It holds the name and
 * version number, dates, type, company, publishing and validation tracking, the Zoho editor
 * identifiers and a list of characteristics. The not-mapped properties at the end expose some of
 * these values under the names used by Zoho records and add no columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Peltafen.Compliance.Commons;


namespace Peltafen.Compliance.Documents
{
    [Table("Document_Definition")]
    public class DocumentDefinition : FullAuditedEntity<long>, IMayHaveTenant
    {
        [Required]
        [MaxLength(215)]
        public string Name { get; set; }

        /// <summary>
        /// Version is a plain number; versions of one document are tied together by Code, not by a
        /// reference between rows.
        /// </summary>
        [Required]
        public virtual int Version { get; set; }

        [MaxLength(256)]
        public virtual string Description { get; set; }

        [Required]
        public virtual DateTime EffectiveDate { get; set; }

        /// <summary>
        /// DocumentTypeId is the foreign key column behind DocumentType. Either can be set.
        /// </summary>
        [ForeignKey("DocumentTypeId")]
        public virtual DocumentType DocumentType { get; set; }
        /// <summary>
        /// Non-nullable, so the column always holds a value even when only the navigation property
        /// was set in code.
        /// </summary>
        public virtual long DocumentTypeId { get; set; }

        public virtual int? TenantId { get; set; }

        /// <summary>
        /// The open, edit and delete URLs each come paired with a nullable time of the last request
        /// made for that URL.
        /// </summary>
        public virtual string UrlOpen { get; set; }
        public virtual DateTime? LastRequestUrlOpen { get; set; }

        public virtual string UrlEdit { get; set; }
        public virtual DateTime? LastRequestUrlEdit { get; set; }

        public virtual string UrlDelete { get; set; }
        public virtual DateTime? LastRequestUrlDelete { get; set; }

        /// <summary>
        /// Also read through BinaryObjectId below.
        /// </summary>
        public virtual Guid? DocumentId { get; set; }

        /// <summary>
        /// Editor, publisher and validator are kept as bare nullable user ids with no navigation
        /// properties.
        /// </summary>
        public virtual long? LastEditorUserId { get; set; }
        public virtual long ? LastPublisherUserId { get; set; }
        public virtual DateTime? LastPublishedDate { get; set; }
        public virtual long ? LastValidatorUserId { get; set; }
        public virtual DateTime? LastValidationDate { get; set; }
        /// <summary>
        /// Non-nullable counter that starts at zero on a new object.
        /// </summary>
        public virtual int UsersNotified { get; set; }
        public virtual DateTime? LastDocumentSavedDate { get; set; }
        public virtual DocumentDefinitionStatus Status { get; set; }

        /// <summary>
        /// Shared by every version of the same document.
        /// </summary>
        public virtual int Code { get; set; }
        public virtual long? AuthorId { get; set; }
        /// <summary>
        /// The initializer only affects objects created in code, so new definitions start enabled;
        /// values loaded from the database replace it.
        /// </summary>
        public virtual bool IsEnabled { get; set; } = true;
        /// <summary>
        /// Nullable id of another definition, held as a plain value with no foreign key declared
        /// here.
        /// </summary>
        public virtual long? ReplaceDocumentVersionId { get; set; }

        /// <summary>
        /// Organization unit and level the document is meant for; null means not tied to one.
        /// </summary>
        public virtual long? AreaUnitKey { get; set; }
        public virtual long? LevelKey { get; set; }

        public virtual string ZohoEmbedUrl { get; set; }
        public virtual string ZohoWriterId { get; set; }
        public virtual string ZohoSessionId { get; set; }
        public virtual string ZohoAuthorUserId { get; set; }
        public virtual string ZohoFileId { get; set; }
        public virtual string ZohoId { get; set; }

        /// <summary>
        /// Id of the record in Zoho Creator.
        /// </summary>
        public virtual long? ExternalId { get; set; }
        public virtual string Logic { get; set; }
        public virtual DateTime? GeneralExpirationDate { get; set; }

        /// <summary>
        /// CompanyId is nullable, so a definition need not belong to a company.
        /// </summary>
        [ForeignKey("CompanyId")]
        public virtual Empresa Company { get; set; }
        public virtual int? CompanyId { get; set; }

        /// <summary>
        /// Starts as an empty list, so characteristics can be added to a new definition without a
        /// null check.
        /// </summary>
        public virtual ICollection<DocumentCharacteristic> Characteristics { get; set; } = new List<DocumentCharacteristic>();

        // The names the Zoho records use for values kept above.
        [NotMapped]
        public string Title => Name;
        [NotMapped]
        public DocumentType Category => DocumentType;
        [NotMapped]
        public DateTime? PublishDate => LastPublishedDate;
        [NotMapped]
        public DocumentDefinitionStatus GeneralStatus => Status;
        [NotMapped]
        public Guid? BinaryObjectId => DocumentId;
    }
}
