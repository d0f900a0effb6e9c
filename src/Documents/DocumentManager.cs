/*
 * Manages the lifecycle of document definitions. It creates and edits them, moves them through
 * review and publication statuses, cuts new versions, and keeps their test questions and
 * distribution lists in step with what callers send. Most workflow methods follow the same steps.
 * They load a definition with its type and that type's user links, and pick recipients by per-type
 * permission. They count the reachable employees through GetTotalEmployeesByAreaUnit, notify
 * through the app notifier, and save the new status through
 * UpdateDocDefinitionStatusAndRecordTransition. Editor work goes through the integrator service,
 * and files are kept in the binary object store. Tenant-specific reads run inside
 * CurrentUnitOfWork.SetTenantId with the definition's tenant, but recipient identifiers take their
 * tenant from the current session.
 */
using Abp;
using Abp.Authorization.Users;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Domain.Services;
using Abp.Domain.Uow;
using Abp.Notifications;
using Abp.Runtime.Session;
using Abp.UI;
using Microsoft.EntityFrameworkCore;
using MimeKit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using Peltafen.Compliance.Authorization.Roles;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Configuration;
using Peltafen.Compliance.Documents.Zoho;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.Net.Emailing;
using Peltafen.Compliance.Notifications;
using Peltafen.Compliance.OrganizationUnitEx;
using Peltafen.Compliance.Storage;

namespace Peltafen.Compliance.Documents
{
    /// <summary>
    /// Holds no state beyond the injected services, so each call works only from its arguments, the
    /// database and the current session; UserManager and CurrentUnitOfWork are inherited rather
    /// than declared here.
    /// </summary>
    public class DocumentManager :
        ComplianceDomainServiceBase,
        /// <summary>
        /// A domain service should be defined to be transient. 
        /// </summary>
        IDocumentManager
    {
        private readonly IRepository<DocumentDefinition, long> _documentDefinitionRepository;
        private readonly IRepository<DocumentType, long> _documentTypeRepository;
        /// <summary>
        /// Repository for question definitions; answers have no repository of their own and are
        /// read and changed through each question's Answers collection.
        /// </summary>
        private readonly IRepository<DocumentTestQuestionDefinition, long> _testRepository;
        private readonly IRepository<DocumentDistributionLevel, long> _distributionLevelRepository;
        private readonly IRepository<DocumentDistributionOu, long> _distributionOuRepository;
        private readonly IZohoApiIntegratorService _zohoApiIntegratorService;
        private readonly IRepository<UserOrganizationUnit, long> _userOrganizationUnitRepository;
        private readonly IRepository<OrganizationUnitDetails, long> _organizationUnitDetailsRepository;
        private readonly IRepository<Document, long> _documentRepository;
        private readonly IAppNotifier _appNotifier;
        /// <summary>
        /// The session supplies the acting user and the tenant used for notification recipients and
        /// for new binary objects.
        /// </summary>
        private readonly IAbpSession _abpSession;
        private readonly TenantManager _tenantManager;
        private readonly IBinaryObjectManager _binaryObjectManager;
        private readonly IAppConfigurationAccessor _appConfigurationAccessor;

        /// <summary>
        /// All dependencies arrive by constructor injection and are stored unchanged; the
        /// constructor does no other work.
        /// </summary>
        public DocumentManager(
            IRepository<DocumentDefinition, long> documentDefinitionRepository,
            IRepository<DocumentType, long> documentTypeRepository,
            IRepository<DocumentTestQuestionDefinition, long> testRepository,
            IRepository<DocumentDistributionLevel, long> distributionLevelRepository,
            IRepository<DocumentDistributionOu, long> distributionOuRepository,
            IZohoApiIntegratorService zohoApiIntegratorService,
            IRepository<UserOrganizationUnit, long> userOrganizationUnitRepository,
            IRepository<OrganizationUnitDetails, long> organizationUnitDetailsRepository,
            IRepository<Document, long> documentRepository,
            IAbpSession abpSession,
            IAppNotifier appNotifier,
            IBinaryObjectManager binaryObjectManager,
            TenantManager tenantManager,
            IAppConfigurationAccessor appConfigurationAccessor)
        {
            _documentDefinitionRepository = documentDefinitionRepository;
            _documentTypeRepository = documentTypeRepository;
            _testRepository = testRepository;
            _distributionLevelRepository = distributionLevelRepository;
            _distributionOuRepository = distributionOuRepository;
            _zohoApiIntegratorService = zohoApiIntegratorService;
            _userOrganizationUnitRepository = userOrganizationUnitRepository;
            _organizationUnitDetailsRepository = organizationUnitDetailsRepository;
            _documentRepository = documentRepository;
            _abpSession = abpSession;
            _appNotifier = appNotifier;
            _tenantManager = tenantManager;
            _binaryObjectManager = binaryObjectManager;
            _appConfigurationAccessor = appConfigurationAccessor;

        }

        /* Business Logic */
        // IMPORTANT!
        // The DocumentTest, DocumentTestQuestion and DocumentTestAnswer entities originally were part of the same aggregate
        // but due to limitations of Abp/AspNet Zero to run tests and disable EntityFramework query filtering in a entity aggregate,
        // those are now defined as entities on their own.
        #region Document Definition

        [UnitOfWork]
        public async Task<DocumentDefinition> CreateDocumentDefinition(
            int? tenantId,
            string name,
            DateTime effectiveDate,
            long typeId,
            long userId,
            string description = null,
            string lang = "es",
            int version = 1)
        {
            // A blank or whitespace name is replaced with one built from the document type, e.g.
            // type 'Policy' gives 'Document Policy'; an unknown typeId leaves document null and
            // the next line throws NullReferenceException.
            if (string.IsNullOrWhiteSpace(name))
            {
                var document = _documentTypeRepository.GetAll().Where(u => u.Id == typeId).FirstOrDefault();
                name = $"Document {document.Name}";
            }

            // Code is the repository's current definition count plus one, so with 5 definitions
            // counted the new one gets Code 6; later versions reuse this Code, which is how
            // NewDocumentVersion groups versions of one document.
            var documentDefinition = new DocumentDefinition
            {
                TenantId = tenantId,
                Name = name,
                Code = _documentDefinitionRepository.Count() + 1,
                EffectiveDate = effectiveDate,
                Description = description,
                DocumentTypeId = typeId,
                Version = version,
                AuthorId = userId
            };

            return await _documentDefinitionRepository.InsertAsync(documentDefinition);
        }

        /// <summary>
        /// Looks the user up inside the given tenant's scope, so a user of the definition's tenant
        /// is found even when the session runs under another tenant; UserManager takes the id as a
        /// string.
        /// </summary>
        private async Task<User> GetUserBasic(int? tenantId, long userId)
        {
            using (CurrentUnitOfWork.SetTenantId(tenantId))
            {
                return await UserManager.FindByIdAsync(userId.ToString());
            }
        }

        /// <summary>
        /// Notifies first and only then writes the new effective date and description; a null
        /// newDescription clears the stored description rather than keeping it.
        /// </summary>
        [UnitOfWork]
        public async Task<DocumentDefinition> UpdateDocumentDefinition(long id, DateTime newEffectiveDate, long userId, string newDescription = null)
        {
            // DocumentType is included because the notification text uses its name; an unknown id
            // leaves the definition null and the next line throws.
            var documentDefinition = await _documentDefinitionRepository.GetAllIncluding(d => d.DocumentType).FirstOrDefaultAsync(d => d.Id == id);
            using (CurrentUnitOfWork.SetTenantId(documentDefinition.TenantId))
            {
                // Create notification for new update
                User userObj = await GetUserBasic(documentDefinition.TenantId, userId);
                UserInfo userInfo = new UserInfo(userObj.FullName, userObj.EmailAddress);

                // The recipient count comes from the definition's area and level keys, and
                // inactive users are counted here because onlyActiveUsers is left false.
                double totalEmployees = await GetTotalEmployeesByAreaUnit(documentDefinition.AreaUnitKey, documentDefinition.LevelKey, documentDefinition.TenantId);

                // Title and body use values read before the assignments below, so they describe
                // the definition as it was; Code is padded to six digits, e.g. 42 becomes
                // '000042'; the boolean is true when either distribution key is unset, the same
                // case in which GetTotalEmployeesByAreaUnit drops that filter.
                await _appNotifier.DocumentMetadataUpdated(
                                $"'{documentDefinition.DocumentType.Name.ToUpperInvariant()}' Document Updated ({documentDefinition.Name})",
                                $"The metadata of document Code {documentDefinition.Code.ToString("D6")} '{documentDefinition.DocumentType.Name.ToUpperInvariant()}' has been updated. Please carefully review it in order to stay up to date with the organization.",
                                totalEmployees,
                                (documentDefinition.LevelKey == null || documentDefinition.AreaUnitKey == null),
                                new EntityIdentifier(typeof(Document), 0),
                                NotificationSeverity.Info,
                                Enum.GetName(typeof(DocumentDefinitionStatus), documentDefinition.Status),
                                userInfo);

                documentDefinition.EffectiveDate = newEffectiveDate;
                documentDefinition.Description = newDescription;

                return await _documentDefinitionRepository.UpdateAsync(documentDefinition);
            }
        }

        /// <summary>
        /// Same flow as the overload above, but it also replaces Name; the notification is built
        /// before the rename, so its title still shows the old name.
        /// </summary>
        [UnitOfWork]
        public async Task<DocumentDefinition> UpdateDocumentDefinition(long id, DateTime newEffectiveDate, long userId, string name, string newDescription = null)
        {
            var documentDefinition = await _documentDefinitionRepository.GetAllIncluding(d => d.DocumentType).FirstOrDefaultAsync(d => d.Id == id);
            using (CurrentUnitOfWork.SetTenantId(documentDefinition.TenantId))
            {
                // Create notification for new update
                User userObj = await GetUserBasic(documentDefinition.TenantId, userId);
                UserInfo userInfo = new UserInfo(userObj.FullName, userObj.EmailAddress);

                double totalEmployees = await GetTotalEmployeesByAreaUnit(documentDefinition.AreaUnitKey, documentDefinition.LevelKey, documentDefinition.TenantId);

                await _appNotifier.DocumentMetadataUpdated(
                                $"'{documentDefinition.DocumentType.Name.ToUpperInvariant()}' Document Updated ({documentDefinition.Name})",
                                $"The metadata of document Code {documentDefinition.Code.ToString("D6")} '{documentDefinition.DocumentType.Name.ToUpperInvariant()}' has been updated. Please carefully review it in order to stay up to date with the organization.",
                                totalEmployees,
                                (documentDefinition.LevelKey == null || documentDefinition.AreaUnitKey == null),
                                new EntityIdentifier(typeof(Document), 0),
                                NotificationSeverity.Info,
                                Enum.GetName(typeof(DocumentDefinitionStatus), documentDefinition.Status),
                                userInfo);

                documentDefinition.EffectiveDate = newEffectiveDate;
                documentDefinition.Description = newDescription;
                documentDefinition.Name = name;

                return await _documentDefinitionRepository.UpdateAsync(documentDefinition);
            }
        }

        [UnitOfWork]
        public async Task DeleteDocumentDefinition(DocumentDefinition document)
        {
            // The using declaration keeps the definition's tenant scope open until the method
            // returns, so the delete runs under that tenant.
            using var _ = CurrentUnitOfWork.SetTenantId(document.TenantId);
            await _documentDefinitionRepository.DeleteAsync(document);
        }

        /// <summary>
        /// Appends a read token from the integrator service to the stored embed URL and returns the
        /// same instance; the repository is not called here.
        /// </summary>
        public async Task<DocumentDefinition> ReadDocument(DocumentDefinition document, string lang = "es")
        {
            using (CurrentUnitOfWork.SetTenantId(document.TenantId))
            {
                var readToken = await _zohoApiIntegratorService.GetDocumentReadToken(document.ZohoEmbedUrl, lang);
                document.ZohoEmbedUrl = $"{document.ZohoEmbedUrl}{readToken}";

                return document;
            }
        }

        /// <summary>
        /// Opens an editing session on the document's writer id for userId, copies the session URL
        /// and id onto the definition, sets status Editing and saves it through the repository.
        /// </summary>
        public async Task<DocumentDefinition> EditDocument(DocumentDefinition document, long userId, string lang = "es")
        {
            using (CurrentUnitOfWork.SetTenantId(document.TenantId))
            {
                var documentSessionInfo = await _zohoApiIntegratorService.GetDocumentSession(document.ZohoWriterId, userId.ToString(), lang);
                document.ZohoEmbedUrl = documentSessionInfo.url;
                document.ZohoSessionId = documentSessionInfo.session_id;

                // Update status to editing
                document.Status = DocumentDefinitionStatus.Editing;
                return await _documentDefinitionRepository.UpdateAsync(document);
            }
        }

        /// <summary>
        /// Splits the type's user links into assignees and reviewers and sends three notifications,
        /// one each to the author, the assignees and the reviewers; only after all three does it
        /// set status Publised.
        /// </summary>
        public async Task PublishDocument(long documentDefinitionId)
        {
            var documentDefinition = _documentDefinitionRepository
                .GetAll()
                .Include(d => d.DocumentType)
                .ThenInclude(t => t.Users)
                .Where(d => d.Id == documentDefinitionId)
                .FirstOrDefault();

            // Recipient identifiers take TenantId from the session, not from the definition, so
            // they point at the definition's tenant only when the caller runs under it.
            var assigneeUsers = documentDefinition.DocumentType.Users
                .Where(u => u.UserDocumentTypePermission == UserDocumentTypePermission.Assignee)
                .Select(u => new UserIdentifier(_abpSession.TenantId, u.UserId))
                .ToList();
            var reviewUsers = documentDefinition.DocumentType.Users
                .Where(u => u.UserDocumentTypePermission == UserDocumentTypePermission.Reviewer)
                .Select(u => new UserIdentifier(_abpSession.TenantId, u.UserId))
                .ToList();

            // 4.- Notify the new document to publish to those users in document publisher profile
            User userObj = await GetUserBasic(documentDefinition.TenantId, _abpSession.UserId.Value);
            // userInfo describes the session user loaded just above, whose UserId.Value throws
            // when nobody is logged in; it is attached to the assignee and reviewer notifications
            // but not to the author's.
            UserInfo userInfo = new UserInfo(userObj.FullName, userObj.EmailAddress);

            // Calculate total number of employees for all users to notify
            double totalEmployees = await GetTotalEmployeesByAreaUnit(documentDefinition.AreaUnitKey, documentDefinition.LevelKey, documentDefinition.TenantId, true);

            // Only this method passes onlyActiveUsers true, so the published count leaves inactive
            // users out; the author notice casts TenantId and AuthorId to non-nullable types,
            // which throws InvalidOperationException if either is null.
            await _appNotifier.DocumentNeedsToBePublished(
                new UserIdentifier((int)documentDefinition.TenantId, (long)documentDefinition.AuthorId),
                $"'{documentDefinition.DocumentType.Name.ToUpperInvariant()}' Published ({documentDefinition.Name})",
                $"You have published document Code {documentDefinition.Code.ToString("D6")} ({documentDefinition.Name}) '{documentDefinition.DocumentType.Name.ToUpperInvariant()}'.",
                totalEmployees,
                (documentDefinition.LevelKey == null || documentDefinition.AreaUnitKey == null),
                new EntityIdentifier(typeof(Document), 0));

            // Assignees and reviewers receive the same text, and the status name passed is the one
            // held before the change at the end of this method.
            await _appNotifier.DocumentNeedsToBePublished(
                assigneeUsers,
                $"New '{documentDefinition.DocumentType.Name}' Published ({documentDefinition.Name})",
                $"A new document Code {documentDefinition.Code.ToString("D6")} ({documentDefinition.Name}) has been published. Please carefully review it in order to stay up to date with the organization.",
                totalEmployees,
                (documentDefinition.LevelKey == null || documentDefinition.AreaUnitKey == null),
                new EntityIdentifier(typeof(Document), 0),
                NotificationSeverity.Info,
                Enum.GetName(typeof(DocumentDefinitionStatus), documentDefinition.Status),
                userInfo);

            await _appNotifier.DocumentNeedsToBePublished(
                reviewUsers,
                $"New '{documentDefinition.DocumentType.Name}' Published ({documentDefinition.Name})",
                $"A new document Code {documentDefinition.Code.ToString("D6")} ({documentDefinition.Name}) has been published. Please carefully review it in order to stay up to date with the organization.",
                totalEmployees,
                (documentDefinition.LevelKey == null || documentDefinition.AreaUnitKey == null),
                new EntityIdentifier(typeof(Document), 0),
                NotificationSeverity.Info,
                Enum.GetName(typeof(DocumentDefinitionStatus), documentDefinition.Status),
                userInfo);

            // Update document definition status
            await UpdateDocDefinitionStatusAndRecordTransition(documentDefinition, DocumentDefinitionStatus.Publised);
        }

        /// <summary>
        /// Registers the session user as a validator of this definition with the integrator
        /// service, then sets status Validated with no notification; an unknown id leaves
        /// documentDefinition null and the status update throws.
        /// </summary>
        public async Task ValidateDocument(long documentDefinitionId)
        {
            var userIdStr = _abpSession.UserId.ToString();

            await _zohoApiIntegratorService.AddDocumentValidator(documentDefinitionId, userIdStr);
            var documentDefinition = await _documentDefinitionRepository.FirstOrDefaultAsync(documentDefinitionId);
            await UpdateDocDefinitionStatusAndRecordTransition(documentDefinition, DocumentDefinitionStatus.Validated);
        }

        /// <summary>
        /// The outcome depends on who rejects. When the session user is the stored author, three
        /// notices go out and the status returns to Draft. Any other user only moves the definition
        /// to PendingApproval, with no notice.
        /// </summary>
        public async Task RejectValidationDocument(long documentDefinitionId, string rejectUserFullName)
        {
            var documentDefinition = _documentDefinitionRepository
                .GetAll()
                .Include(d => d.DocumentType)
                .ThenInclude(t => t.Users)
                .Where(d => d.Id == documentDefinitionId)
                .FirstOrDefault();

            // userActionUserId is nullable; a null id never equals authorUserId in the check
            // below, so an anonymous call takes the else branch.
            var userActionUserId = _abpSession.UserId;
            // The author id is kept as text; long.Parse throws ArgumentNullException on null and
            // FormatException on non-numeric text.
            var authorUserId = long.Parse(documentDefinition.ZohoAuthorUserId);


            // Assignees are collected up front but used only in the author branch.
            var assigneeUsers = documentDefinition.DocumentType.Users
                .Where(u => u.UserDocumentTypePermission == UserDocumentTypePermission.Assignee)
                .Select(u => new UserIdentifier(_abpSession.TenantId, u.UserId))
                .ToList();

            // If last validation rejected is submitted by the same publisher or the publisher is the author, 
            // go back to Draft state otherwise go to PendingApproval state
            if (userActionUserId == authorUserId)
            {
                // 4.- Notify the new document to publish to those users in document publisher profile
                User userObj = await GetUserBasic(documentDefinition.TenantId, _abpSession.UserId.Value);
                UserInfo userInfo = new UserInfo(userObj.FullName, userObj.EmailAddress);

                // Calculate total number of employees for all users to notify
                double totalEmployees = await GetTotalEmployeesByAreaUnit(documentDefinition.AreaUnitKey, documentDefinition.LevelKey, documentDefinition.TenantId);

                // The first message goes to the author and carries the status from before the
                // change; rejectUserFullName falls back to 'Someone' when null.
                await _appNotifier.NewMessage(
                    $"Your Document '{documentDefinition.DocumentType.Name.ToUpperInvariant()}' has been rejected ('{documentDefinition.Name}')",
                    $"Your document Code {documentDefinition.Code.ToString("D6")} ({documentDefinition.Name})  has been rejected by '{rejectUserFullName ?? "Someone"}'. Please modify the document and resend it back to the reviewer or publish it again.",
                    NotificationSeverity.Warn,
                    new EntityIdentifier(typeof(Document), 0),
                    new UserIdentifier((int)documentDefinition.TenantId, authorUserId),
                    Enum.GetName(typeof(DocumentDefinitionStatus), documentDefinition.Status));

                // userObj.Id is the session user's id, which in this branch equals authorUserId,
                // so this second message reaches the same person; its status field already names
                // Draft.
                await _appNotifier.NewMessage(
                $"A '{documentDefinition.DocumentType.Name.ToUpperInvariant()}' Document Has Been Rejected ('{documentDefinition.Name}')",
                $"A document code {documentDefinition.Code.ToString("D6")} ({documentDefinition.Name})  has been rejected by '{rejectUserFullName ?? "Someone"}'. Please modify the document and resend it back to the reviewer or to the person who sent it for modifications. (Please do not reply to this email)",
                NotificationSeverity.Info,
                new EntityIdentifier(typeof(Document), 0),
                new UserIdentifier((int)documentDefinition.TenantId, userObj.Id),
                Enum.GetName(typeof(DocumentDefinitionStatus), DocumentDefinitionStatus.Draft));

                // Assignees are told through the validation notification, which carries the
                // employee count and the Draft status name.
                await _appNotifier.DocumentNeedsValidation(
                assigneeUsers,
                $"A '{documentDefinition.DocumentType.Name.ToUpperInvariant()}' Document Has Been Rejected ('{documentDefinition.Name}')",
                $"A document code {documentDefinition.Code.ToString("D6")} ({documentDefinition.Name})  has been rejected by '{rejectUserFullName ?? "Someone"}'. Please modify the document and resend it back to the reviewer or to the person who sent it for modifications. (Please do not reply to this email)",
                totalEmployees,
                (documentDefinition.LevelKey == null || documentDefinition.AreaUnitKey == null),
                new EntityIdentifier(typeof(Document), 0),
                NotificationSeverity.Info,
                Enum.GetName(typeof(DocumentDefinitionStatus), DocumentDefinitionStatus.Draft),
                userInfo);

                await UpdateDocDefinitionStatusAndRecordTransition(documentDefinition, DocumentDefinitionStatus.Draft);
            }
            else
            {
                await UpdateDocDefinitionStatusAndRecordTransition(documentDefinition, DocumentDefinitionStatus.PendingApproval);
            }
        }

        /// <summary>
        /// Unlike PublishDocument, the status changes to PendingApproval before the reviewers are
        /// notified, and the notification names that new status explicitly.
        /// </summary>
        public async Task SendDocumentToValidate(long documentDefinitionId, bool mandatoryTest = false)
        {
            var documentDefinition = _documentDefinitionRepository
                .GetAll()
                .Include(d => d.DocumentType)
                .ThenInclude(t => t.Users)
                .Where(d => d.Id == documentDefinitionId)
                .FirstOrDefault();

            // Get users to notify
            var reviewUsers = documentDefinition.DocumentType.Users
                .Where(u => u.UserDocumentTypePermission == UserDocumentTypePermission.Reviewer)
                .Select(u => new UserIdentifier(_abpSession.TenantId, u.UserId))
                .ToList();

            // Change status from Editing to PendingApproval
            await UpdateDocDefinitionStatusAndRecordTransition(documentDefinition, DocumentDefinitionStatus.PendingApproval);

            // 4.- Notify the new document to publish to those users in document publisher profile
            User userObj = await GetUserBasic(documentDefinition.TenantId, _abpSession.UserId.Value);
            UserInfo userInfo = new UserInfo(userObj.FullName, userObj.EmailAddress);

            // Calculate total number of employees for all users to notify
            double totalEmployees = await GetTotalEmployeesByAreaUnit(documentDefinition.AreaUnitKey, documentDefinition.LevelKey, documentDefinition.TenantId);

            await _appNotifier.DocumentNeedsValidation(
                reviewUsers,
                $"A New '{documentDefinition.DocumentType.Name.ToUpperInvariant()}' Document Requires Validation ({documentDefinition.Name})",
                $"A new document Code {documentDefinition.Code.ToString("D6")} ({documentDefinition.Name}) has been created and requires validation. Please carefully review it in order to stay up to date with the organization.",
                totalEmployees,
                (documentDefinition.LevelKey == null || documentDefinition.AreaUnitKey == null),
                new EntityIdentifier(typeof(Document), 0),
                NotificationSeverity.Info,
                Enum.GetName(typeof(DocumentDefinitionStatus), DocumentDefinitionStatus.PendingApproval),
                userInfo);
        }

        /// <summary>
        /// Same order as SendDocumentToValidate, but it picks users with the Publisher permission
        /// and sets PendingPublication.
        /// </summary>
        public async Task SendDocumentToPublish(long documentDefinitionId)
        {
            var documentDefinition = _documentDefinitionRepository
                .GetAll()
                .Include(d => d.DocumentType)
                .ThenInclude(t => t.Users)
                .Where(d => d.Id == documentDefinitionId)
                .FirstOrDefault();

            var publisherUsers = documentDefinition.DocumentType.Users
                .Where(u => u.UserDocumentTypePermission == UserDocumentTypePermission.Publisher)
                .Select(u => new UserIdentifier(_abpSession.TenantId, u.UserId))
                .ToList();

            await UpdateDocDefinitionStatusAndRecordTransition(documentDefinition, DocumentDefinitionStatus.PendingPublication);

            // 4.- Notify the new document to publish to those users in document publisher profile
            User userObj = await GetUserBasic(documentDefinition.TenantId, _abpSession.UserId.Value);
            UserInfo userInfo = new UserInfo(userObj.FullName, userObj.EmailAddress);

            // Calculate total number of employees for all users to notify
            double totalEmployees = await GetTotalEmployeesByAreaUnit(documentDefinition.AreaUnitKey, documentDefinition.LevelKey, documentDefinition.TenantId);

            await _appNotifier.DocumentNeedsToBePublished(
                publisherUsers,
                $"A New '{documentDefinition.DocumentType.Name}' Document Requires to Be Published ({documentDefinition.Name})",
                $"A new document Code {documentDefinition.Code.ToString("D6")} ({documentDefinition.Name}) has been created and requires to be published.",
                totalEmployees,
                (documentDefinition.LevelKey == null || documentDefinition.AreaUnitKey == null),
                new EntityIdentifier(typeof(Document), 0),
                NotificationSeverity.Info,
                Enum.GetName(typeof(DocumentDefinitionStatus), DocumentDefinitionStatus.PendingPublication),
                userInfo);
        }

        /// <summary>
        /// Copies the current file and replaces its {USER_NOTE} placeholder with the old
        /// description. It uploads the file as a new editor document and inserts a definition with
        /// the same Code and the next version number. It then copies the distribution and archives
        /// the source definition.
        /// </summary>
        public async Task<DocumentDefinition> NewDocumentVersion(long documentDefinitionId, DateTime newEffectiveDate, long userId, string lang = "es")
        {
            var documentDefinition = _documentDefinitionRepository
                .GetAll()
                .Include(d => d.DocumentType)
                .Where(d => d.Id == documentDefinitionId)
                .FirstOrDefault();

            // 2. Create new document definition with new version in draft status and mark the other one as archived
            var maxVersion = _documentDefinitionRepository
                .GetAll()
                .Where(d => d.Code.Equals(documentDefinition.Code))
                .Max(d => d.Version);

            // 1.- Get zoho orginal document file in binary format
            // A stored file for ZohoFileId is preferred; the editor export is used only when none
            // is found.
            var fileResult = await GetUserFileById(documentDefinition.ZohoFileId, documentDefinition.TenantId);

            // Export to Word format our new document version
            // From Zoho / Or form file
            if (fileResult is null)
            {
                // 1.- Get zoho file in word format
                byte[] file = await _zohoApiIntegratorService.DownloadExportedDocument(documentDefinition.ZohoId, "WORD");

                // Convert note information inside file
                if (file is not null && file.Length > 0)
                {
                    // The placeholder is replaced with the source's Description only when the
                    // export returned bytes; a null or empty export is stored as it is.
                    file = await _zohoApiIntegratorService.ReplaceWordTextProperty("{USER_NOTE}", documentDefinition.Description, file);
                }

                // The export becomes a new stored binary object described by the source's editor
                // id; the cast of the session TenantId throws when the session has no tenant.
                fileResult = new BinaryObject
                {
                    Bytes = file,
                    Description = documentDefinition.ZohoId,
                    TenantId = (int)_abpSession.TenantId
                };

                await _binaryObjectManager.SaveAsync(fileResult);
            }
            else
            {
                // Convert note information inside file
                if (fileResult.Bytes is not null && fileResult.Bytes.Length > 0)
                {
                    // An existing stored file is changed in place: its bytes get the same
                    // placeholder replacement and the same object is saved again.
                    fileResult.Bytes = await _zohoApiIntegratorService.ReplaceWordTextProperty("{USER_NOTE}", documentDefinition.Description, fileResult.Bytes);
                }

                await _binaryObjectManager.SaveAsync(fileResult);
            }


            // Create document definition with new version
            var newDocumentDefinition = new DocumentDefinition
            {
                TenantId = documentDefinition.TenantId,
                Name = documentDefinition.Name,
                Code = documentDefinition.Code,
                EffectiveDate = newEffectiveDate,
                ZohoEmbedUrl = null,
                ZohoId = null,
                Description = null,
                DocumentTypeId = documentDefinition.DocumentTypeId,
                Version = maxVersion + 1,
                AuthorId = userId,
                AreaUnitKey = documentDefinition.AreaUnitKey,
                LevelKey = documentDefinition.LevelKey,
                ReplaceDocumentVersionId = documentDefinition.Id
            };

            // InsertAndGetIdAsync saves right away so newDocumentDefinition.Id is set before
            // CreateOrUpdateDistribution needs it; the new row starts without editor id, embed URL
            // or description, and ReplaceDocumentVersionId points back to the source.
            await _documentDefinitionRepository.InsertAndGetIdAsync(newDocumentDefinition);

            // The editor name joins the type name, the new version, the definition name and the
            // new effective date as dd/MM/yyyy, e.g. 'Policy v4 Safety [day/month/year]'.
            string zohoDocumentName = $"{documentDefinition.DocumentType.Name} v{newDocumentDefinition.Version} {documentDefinition.Name} [{newEffectiveDate:dd/MM/yyyy}]".NormalizeDiacritics();

            // The bytes are uploaded as a .docx, and the returned resource id is then imported as
            // an editable document owned by userId.
            var zohoFileInformation = await _zohoApiIntegratorService.UploadFileToZohoWorkDrive(fileResult.Bytes, $"{zohoDocumentName}.docx");

            string zohoEmbedUrl = await _zohoApiIntegratorService.ImportDocumentFileToZoho(
                    zohoFileInformation.data.attributes.resource_id,
                    zohoDocumentName,
                    userId.ToString(),
                    true,
                    "Creación de Nueva Versión de Documento",
                    lang);

            // The new definition records userId as its editor author and the uploaded resource id
            // as its file id; a later NewDocumentVersion looks that id up through GetUserFileById,
            // which returns null for text that is not a Guid and so falls back to an export.
            newDocumentDefinition.ZohoAuthorUserId = userId.ToString();
            newDocumentDefinition.ZohoFileId = zohoFileInformation.data.attributes.resource_id;


            // Create distribution for newly created version
            var distributionLevels = (await _distributionLevelRepository.GetAll().Where(d => d.DocumentId == documentDefinition.Id).ToListAsync()).Select(d => d.LevelId).ToList();

            // Both lists are read from the source; the new definition has no distribution rows
            // yet, so CreateOrUpdateDistribution only inserts, one row per distinct id.
            var distributionOus = (await _distributionOuRepository.GetAll().Where(d => d.DocumentId == documentDefinition.Id).ToListAsync()).Select(d => d.OrganizationUnitId).ToList();

            await CreateOrUpdateDistribution(newDocumentDefinition.Id, distributionOus, distributionLevels);

            // Mark document as archived and unpublished
            documentDefinition.IsEnabled = false;
            // The source row is kept, disabled and marked Archieved, and it still counts in the
            // max-version lookup of later calls.
            documentDefinition.Status = DocumentDefinitionStatus.Archieved;
            await _documentDefinitionRepository.UpdateAsync(documentDefinition);

            return newDocumentDefinition;
        }

        #region Utility Methods

        /// <summary>
        /// Counts the distinct users that belong to the organization units of the given area and
        /// level (a null key matches every unit), within the given tenant. With onlyActiveUsers set,
        /// inactive users are left out.
        /// </summary>
        public async Task<double> GetTotalEmployeesByAreaUnit(long? areaUnitKey, long? levelKey, int? tenantId, bool onlyActiveUsers = false)
        {
            // Both queries run under this tenant scope. For example, areaUnitKey 7 with levelKey
            // null selects the detail rows for unit 7, and each user linked to unit 7 is counted
            // once.
            using (CurrentUnitOfWork.SetTenantId(tenantId))
            {
                var unitIds = await _organizationUnitDetailsRepository.GetAll()
                    .Where(d => areaUnitKey == null || d.OrganizationUnitId == areaUnitKey)
                    .Where(d => levelKey == null || d.LevelId == levelKey)
                    .Select(d => d.OrganizationUnitId)
                    .ToListAsync();

                // unitIds is already a list, so Contains becomes an IN filter; Distinct keeps a
                // user who sits in several matching units from being counted twice.
                var userIds = await _userOrganizationUnitRepository.GetAll()
                    .Where(u => unitIds.Contains(u.OrganizationUnitId))
                    .Select(u => u.UserId)
                    .Distinct()
                    .ToListAsync();

                if (onlyActiveUsers)
                {
                    // The active filter is a second query over UserManager.Users, matched against
                    // the id list already loaded.
                    userIds = UserManager.Users.Where(u => userIds.Contains(u.Id) && u.IsActive).Select(u => u.Id).ToList();
                }

                // The count is returned as a double; an empty selection gives 0.
                return userIds.Count;
            }
        }

        /// <summary>
        /// Returns the stored file whose id is the given text, or null when the text is not a file
        /// id or no such file exists in the tenant.
        /// </summary>
        public async Task<BinaryObject> GetUserFileById(string fileId, int? tenantId)
        {
            if (!Guid.TryParse(fileId, out var id))
            {
                return null;
            }

            using (CurrentUnitOfWork.SetTenantId(tenantId))
            {
                return await _binaryObjectManager.GetOrNullAsync(id);
            }
        }

        /// <summary>
        /// Every workflow method above changes status through here; it sets the status and saves
        /// through the repository, and nothing else is written.
        /// </summary>
        public async Task UpdateDocDefinitionStatusAndRecordTransition(DocumentDefinition documentDefinition, DocumentDefinitionStatus newStatus)
        {
            // Update status after get info
            documentDefinition.Status = newStatus;
            await _documentDefinitionRepository.UpdateAsync(documentDefinition);
        }

        #endregion
        #endregion

        #region Test

        /// <summary>
        /// Stored questions that are missing from the list are deleted. Entries with Id &gt; 0
        /// update a stored question and its answers. Entries with Id 0 or less are inserted as
        /// given, so the caller must already have set their DocumentId.
        /// </summary>
        public async Task CreateOrUpdateDocumentTestDefinition(long id, List<DocumentTestQuestionDefinition> listOfTestQuestions)
        {
            // Stored ids are loaded first and filtered in memory; new entries carry Id 0, which
            // matches no stored id, so stored {10, 11, 12} against incoming {10, 12, 0} deletes
            // only question 11.
            var questionsToRemove = this._testRepository.GetAll().Where(p => p.DocumentId == id).Select(e => e.Id).ToList()
                .Where(questionId => !listOfTestQuestions.Select(e => e.Id).Contains(questionId));

            // List of questions to remove that are not in the updated list
            foreach (var toDelete in questionsToRemove)
            {
                // Deletion is by question id; answers are not deleted explicitly here.
                await this._testRepository.DeleteAsync(toDelete);
            }

            foreach (var item in listOfTestQuestions)
            {
                if (item.Id > 0)
                {
                    // Answers are included so the answer list can be compared; an Id > 0 that
                    // matches no stored question is skipped without error.
                    var existsQuestion = this._testRepository.GetAll().Include(p => p.Answers).Where(p => p.Id == item.Id).FirstOrDefault();

                    if (existsQuestion is not null)
                    {
                        existsQuestion.Question = item.Question;
                        // Answer ids that the incoming question no longer carries are removed from
                        // the loaded collection.
                        var answersToRemove = existsQuestion.Answers.Select(e => e.Id).Where(id => !item.Answers.Select(e => e.Id).Contains(id));

                        // List of question's answers to remove that are not in the updated list
                        foreach (var toDelete in answersToRemove)
                        {
                            existsQuestion.Answers.Remove(existsQuestion.Answers.Where(a => a.Id == toDelete).FirstOrDefault());
                        }

                        // can update answers
                        foreach (var answer in item.Answers)
                        {
                            // An answer with Id > 0 overwrites text and IsCorrect of the matching
                            // loaded answer, or is ignored when none matches; an answer with Id 0
                            // or less is added to the question.
                            if (answer.Id > 0)
                            {
                                var existsAnswer = existsQuestion.Answers.Where(a => a.Id == answer.Id).FirstOrDefault();

                                if (existsAnswer is not null)
                                {
                                    existsAnswer.Answer = answer.Answer;
                                    existsAnswer.IsCorrect = answer.IsCorrect;
                                }
                            }
                            else
                            {
                                existsQuestion.Answers.Add(answer);
                            }
                        }

                        // Saving the question writes its new text and its answer changes together.
                        await this._testRepository.UpdateAsync(existsQuestion);
                    }
                }
                else
                {
                    // New questions are inserted together with whatever answers they carry.
                    await this._testRepository.InsertAsync(item);
                }
            }
        }

        #endregion

        #region Distribution

        /// <summary>
        /// Ids not yet stored are inserted once each, and stored rows whose id is not in the list
        /// are deleted. For example, stored levels {1, 2} with the new list {2, 3, 3} insert 3 once
        /// and delete 1. An empty list deletes every stored row.
        /// </summary>
        public async Task CreateOrUpdateDistribution(long documentId, List<long> distributionOus, List<long> distributionLevels)
        {
            // The definition is loaded only for its tenant; an unknown documentId leaves it null
            // and the next line throws.
            var documentDefinition = await this._documentDefinitionRepository.FirstOrDefaultAsync(documentId);
            using (CurrentUnitOfWork.SetTenantId(documentDefinition.TenantId))
            {
                // Existing rows are loaded before any insert, so rows added in the loop below are
                // never candidates for removal.
                var existsDistributionLevels = this._distributionLevelRepository.GetAll().Where(l => l.DocumentId == documentId).ToList();

                foreach (var levelId in distributionLevels.Distinct())
                {
                    if (!existsDistributionLevels.Any(p => p.LevelId == levelId))
                    {
                        await this._distributionLevelRepository.InsertAsync(new DocumentDistributionLevel { DocumentId = documentId, LevelId = levelId });
                    }
                }

                // Removal
                var levelsToRemove = existsDistributionLevels.Where(p => !distributionLevels.Contains(p.LevelId));
                foreach (var item in levelsToRemove)
                {
                    await this._distributionLevelRepository.DeleteAsync(item);
                }

                // Organization units follow the same insert-then-remove steps as levels.
                var existsDistributionOus = this._distributionOuRepository.GetAll().Where(l => l.DocumentId == documentId).ToList();

                foreach (var organizationId in distributionOus.Distinct())
                {
                    if (!existsDistributionOus.Any(p => p.OrganizationUnitId == organizationId))
                    {
                        await this._distributionOuRepository
                            .InsertAsync(new DocumentDistributionOu { DocumentId = documentId, OrganizationUnitId = organizationId });
                    }
                }

                // Removal
                var ousToRemove = existsDistributionOus.Where(p => !distributionOus.Contains(p.OrganizationUnitId));
                foreach (var item in ousToRemove)
                {
                    await this._distributionOuRepository.DeleteAsync(item);
                }
            }
        }

        #endregion
    }
}
