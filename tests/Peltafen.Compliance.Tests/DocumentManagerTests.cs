/*
 * Drives the document manager through a document's lifecycle for tenant 1 against a Zoho test
 * server that records uploaded files, imported documents, Writer sessions, Creator records and
 * requests. The constructor points the Zoho settings at that server, creates four users and a
 * document type that links the assignee, reviewer and publisher, and makes the author the session
 * user. Test steps run in their own tenant unit of work through Uow, and results are reread in a
 * new one, so assertions see saved state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using Abp;
using Abp.Authorization.Users;
using Abp.Configuration;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Notifications;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Documents;
using Peltafen.Compliance.Documents.Zoho;
using Peltafen.Compliance.Notifications;
using Peltafen.Compliance.OrganizationUnitEx;
using Peltafen.Compliance.Storage;
using Peltafen.Compliance.Stubs.Zoho;
using Xunit;
using static Peltafen.Compliance.Documents.DocumentDefinitionStatus;

namespace Peltafen.Compliance.Tests
{
    public class DocumentManagerTests : ComplianceTestBase
    {
        private const int TenantId = 1;
        /// <summary>
        /// Creator report path where document records are written and read back.
        /// </summary>
        private const string Records = "solravel/sistemacumplimiento/DocumentManager";
        /// <summary>
        /// Effective date of every definition made here; the versioning test expects it, one year
        /// on, in the uploaded file name.
        /// </summary>
        private static readonly DateTime Effective = new DateTime(2024, 2, 1);
        /// <summary>
        /// tok is the OAuth token the server is built with, and the constructor writes the same
        /// value into the token setting.
        /// </summary>
        private readonly ZohoStandInServer _zoho = new ZohoStandInServer("tok");
        private readonly long _author, _assignee, _reviewer, _publisher, _typeId;

        public DocumentManagerTests()
        {
            // The session tenant is set first, so services resolved later work for tenant 1.
            AbpSession.TenantId = TenantId;
            // In a host unit of work: the setting store saves when the outer one completes, which gives the rows its tenant.
            WithUnitOfWorkAsync(null, async () =>
            {
                // Both Creator settings use the same server under different application names,
                // which keeps the two Creator applications' records apart.
                foreach (var (name, value) in new[] { (ZohoSettingNames.CreatorDebugApiUrl, _zoho.CreatorApiUrl("solravel")), (ZohoSettingNames.CreatorApiUrl, _zoho.CreatorApiUrl("winsolravel")),
                    (ZohoSettingNames.WriterApiUrl, _zoho.WriterApiUrl), (ZohoSettingNames.WorkDriveApiUrl, _zoho.WorkDriveApiUrl), (ZohoSettingNames.OAuthToken, "tok") })
                {
                    await Resolve<ISettingManager>().ChangeSettingForApplicationAsync(name, value);
                }
            }).GetAwaiter().GetResult();
            (_author, _assignee, _reviewer, _publisher) = Uow(async () => (await NewUserAsync("author"), await NewUserAsync("assignee"), await NewUserAsync("reviewer"), await NewUserAsync("publisher"))).Result;
            // Links one user to the document type with a role. These roles decide who is notified
            // in the review and rejection tests.
            UserDocumentType Link(long user, UserDocumentTypePermission permission) => new UserDocumentType { UserId = user, UserDocumentTypePermission = permission };
            _typeId = Uow(() => Resolve<IRepository<DocumentType, long>>().InsertAndGetIdAsync(new DocumentType
            {
                TenantId = TenantId,
                Name = "Policy",
                Users = new List<UserDocumentType> { Link(_assignee, UserDocumentTypePermission.Assignee), Link(_reviewer, UserDocumentTypePermission.Reviewer), Link(_publisher, UserDocumentTypePermission.Publisher) }
            })).Result;
            // The author is the acting user unless a test switches AbpSession.UserId.
            AbpSession.UserId = _author;
        }

        public override void Dispose()
        {
            // Stops the Zoho test server, then lets the base release the application.
            _zoho.Dispose();
            base.Dispose();
        }

        private IDocumentManager Manager => Resolve<IDocumentManager>();

        /// <summary>
        /// Reads go through the current unit of work, so callers must be inside one.
        /// </summary>
        private IQueryable<T> All<T>() where T : class, IEntity<long> => Resolve<IRepository<T, long>>().GetAll();

        /// <summary>
        /// Runs one step in its own tenant 1 unit of work, saved when the step ends.
        /// </summary>
        private Task Uow(Func<Task> action) => WithUnitOfWorkAsync(TenantId, action);

        /// <summary>
        /// WithUnitOfWorkAsync returns no value, so the result is captured in a local and returned
        /// after the unit of work completes.
        /// </summary>
        private async Task<T> Uow<T>(Func<Task<T>> action)
        {
            T result = default;
            await WithUnitOfWorkAsync(TenantId, async () => result = await action());
            return result;
        }

        /// <summary>
        /// Creates a user through UserManager and must run inside a unit of work. The explicit save
        /// gives the user its database Id before the unit of work ends.
        /// </summary>
        private async Task<long> NewUserAsync(string name, bool active = true)
        {
            var user = new User { TenantId = TenantId, UserName = name, Name = name, Surname = "Test", EmailAddress = name + "@peltafen.test", IsActive = active };
            user.SetNormalizedNames();
            Assert.True((await Resolve<UserManager>().CreateAsync(user)).Succeeded);
            await Resolve<IUnitOfWorkManager>().Current.SaveChangesAsync();
            return user.Id;
        }

        /// <summary>
        /// Creates a definition whose description is Approved by board, which later shows up as the
        /// note in generated files. Setup edits the tracked entity in the same unit of work, so its
        /// changes are saved with it.
        /// </summary>
        private Task<DocumentDefinition> NewDefinitionAsync(Action<DocumentDefinition> setup = null, string name = "Privacy") => Uow(async () =>
        {
            var definition = await Manager.CreateDocumentDefinition(TenantId, name, Effective, _typeId, _author, "Approved by board");
            setup?.Invoke(definition);
            return definition;
        });

        private Task<DocumentDefinition> GetAsync(long id) => Uow(() => All<DocumentDefinition>().SingleAsync(d => d.Id == id));

        /// <summary>A .docx whose text holds {USER_NOTE} split over two runs, as Word may write it.</summary>
        private static byte[] Docx()
        {
            using var stream = new MemoryStream();
            // leaveOpen keeps the stream usable after the archive is disposed. Disposing writes
            // the zip's central directory, so ToArray returns a complete file.
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                foreach (var (name, xml) in new[]
                {
                    ("[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"/>"),
                    ("word/document.xml", "<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body><w:p><w:r><w:t>Note: {USER_</w:t></w:r><w:r><w:t>NOTE}.</w:t></w:r></w:p></w:body></w:document>")
                })
                {
                    using var writer = new StreamWriter(zip.CreateEntry(name).Open());
                    writer.Write(xml);
                }
            }
            return stream.ToArray();
        }

        /// <summary>
        /// Names of the notifications a user received, sorted so the order of sending does not
        /// matter.
        /// </summary>
        private async Task<string[]> NotifiedAsync(long user) => (await Uow(() => Resolve<IUserNotificationManager>().GetUserNotificationsAsync(new UserIdentifier(TenantId, user))))
            .Select(n => n.Notification.NotificationName).OrderBy(n => n).ToArray();

        private static string Text(byte[] docx)
        {
            using var zip = new ZipArchive(new MemoryStream(docx));
            // Joins every w:t text node in order, so text split across runs reads as one string.
            return string.Concat(XDocument.Load(zip.GetEntry("word/document.xml").Open()).Descendants().Where(e => e.Name.LocalName == "t").Select(e => e.Value));
        }

        /// <summary>
        /// Uploads the template to WorkDrive, imports it as a Writer document, and returns the
        /// Writer document Id the server assigned to that upload.
        /// </summary>
        private Task<string> WriterDocumentAsync() => Uow(async () =>
        {
            var zoho = Resolve<IZohoApiIntegratorService>();
            var resource = (await zoho.UploadFileToZohoWorkDrive(Docx(), "source.docx")).data.attributes.resource_id;
            await zoho.ImportDocumentFileToZoho(resource, "source", _author.ToString(), false, "seed");
            return _zoho.Documents.Single(d => d.ResourceId == resource).DocumentId;
        });

        [Fact]
        public async Task Definition_is_created_updated_by_both_overloads_and_soft_deleted()
        {
            // Codes count from 1 in creation order. With a null name, the definition is named
            // after its type, giving Document Policy.
            var first = await NewDefinitionAsync(d => { d.AreaUnitKey = 10; d.LevelKey = 1; });
            var second = await NewDefinitionAsync(name: null);
            Assert.Equal((1, 2, "Document Policy"), (first.Code, second.Code, second.Name));
            await Uow(async () =>
            {
                // Unit 10 holds the author, an inactive user and the reviewer; unit 11 holds the
                // reviewer and the publisher; unit 12 has no details row.
                var inactive = await NewUserAsync("inactive", false);
                await Resolve<IRepository<OrganizationUnitDetails, long>>().InsertAsync(new OrganizationUnitDetails { TenantId = TenantId, OrganizationUnitId = 10, LevelId = 1 });
                await Resolve<IRepository<OrganizationUnitDetails, long>>().InsertAsync(new OrganizationUnitDetails { TenantId = TenantId, OrganizationUnitId = 11, LevelId = 2 });
                foreach (var (user, unit) in new[] { (_author, 10L), (inactive, 10L), (_reviewer, 11L), (_reviewer, 10L), (_publisher, 11L), (_assignee, 12L) })
                {
                    await Resolve<IRepository<UserOrganizationUnit, long>>().InsertAsync(new UserOrganizationUnit { TenantId = TenantId, UserId = user, OrganizationUnitId = unit });
                }
            });

            var later = Effective.AddMonths(1);
            await Uow(() => Manager.UpdateDocumentDefinition(first.Id, later, _author, "Reviewed"));
            // The second overload also replaces the name and the description.
            await Uow(() => Manager.UpdateDocumentDefinition(second.Id, later, _author, "Renamed", "Other"));
            first = await GetAsync(first.Id);
            second = await GetAsync(second.Id);
            Assert.Equal((later, "Reviewed", "Privacy"), (first.EffectiveDate, first.Description, first.Name));
            Assert.Equal((later, "Other", "Renamed"), (second.EffectiveDate, second.Description, second.Name));

            // Announced with the editor, the name before the change and the users of the units of the area and
            // level (of every unit with details when the document has none).
            var updates = (await Uow(() => Resolve<IRepository<NotificationInfo, Guid>>().GetAllListAsync(n => n.NotificationName == AppNotificationNames.DocumentMetadataUpdated)))
                .Select(n => JObject.Parse(n.Data)["Properties"]).OrderBy(p => (string)p["Title"]).ToList();
            // The first definition counts unit 10's three members. The renamed one, titled with
            // its old name and having no area, counts 4 over the units with details.
            Assert.Equal(new[] { (true, 4.0), (false, 3.0) }, updates.Select(p => (((string)p["Title"]).EndsWith("(Document Policy)"), (double)p["TotalEmployees"])));
            Assert.All(updates, p => Assert.Equal("author@peltafen.test", (string)p["UserInfo"]["Email"]));
            // Passing true counts active users only: unit 10 has 3 members, and 2 of them are
            // active.
            Assert.Equal(2, await Uow(() => Manager.GetTotalEmployeesByAreaUnit(10, 1, TenantId, true)));

            // Deletion is soft: the row stays with IsDeleted set and is hidden until the
            // soft-delete filter is disabled.
            await Uow(() => Manager.DeleteDocumentDefinition(first));
            await Uow(async () =>
            {
                Assert.False(await All<DocumentDefinition>().AnyAsync(d => d.Id == first.Id));
                using (Resolve<IUnitOfWorkManager>().Current.DisableFilter(AbpDataFilters.SoftDelete))
                {
                    Assert.True(await All<DocumentDefinition>().AnyAsync(d => d.Id == first.Id && d.IsDeleted));
                }
            });
        }

        [Fact]
        public async Task Edit_opens_a_writer_session_and_read_appends_the_read_token()
        {
            var writerId = await WriterDocumentAsync();
            var id = (await NewDefinitionAsync(d => d.ZohoWriterId = writerId)).Id;

            // Editing opens one Writer session for the reviewer and stores the session Id and the
            // Editing status on the definition.
            await Uow(async () => await Manager.EditDocument(await All<DocumentDefinition>().SingleAsync(d => d.Id == id), _reviewer));
            var definition = await GetAsync(id);
            var session = _zoho.Sessions.Single();
            Assert.Equal((writerId, _reviewer.ToString(), session.SessionId, Editing), (session.DocumentId, session.UserId, definition.ZohoSessionId, definition.Status));

            var embedUrl = definition.ZohoEmbedUrl;
            // Reading keeps the embed URL and appends the document's read token as a query
            // parameter.
            definition = await Uow(() => Manager.ReadDocument(definition));
            Assert.Equal(embedUrl + "&token=" + _zoho.ReadTokenOf(writerId), definition.ZohoEmbedUrl);
        }

        [Fact]
        public async Task Review_path_goes_from_pending_approval_to_published()
        {
            // Stores the author's Zoho user id, which the manager compares against the acting
            // user.
            var id = (await NewDefinitionAsync(d => d.ZohoAuthorUserId = _author.ToString())).Id;
            // Each step runs as the user allowed to take it and must move the status to the next
            // value, in this order.
            var steps = new (long User, Func<Task> Step, DocumentDefinitionStatus Status)[]
            {
                (_author, () => Manager.SendDocumentToValidate(id), PendingApproval),
                (_reviewer, () => Manager.ValidateDocument(id), Validated),
                (_author, () => Manager.SendDocumentToPublish(id), PendingPublication),
                (_publisher, () => Manager.PublishDocument(id), Publised)
            };
            foreach (var (user, step, status) in steps)
            {
                AbpSession.UserId = user;
                await Uow(step);
                Assert.Equal(status, (await GetAsync(id)).Status);
            }

            // Validation writes one Creator record that names the document and the reviewer who
            // validated it.
            var validator = JObject.Parse(_zoho.GetRecords("solravel/sistemacumplimiento/DocumentValidator").Single());
            Assert.Equal((id, _reviewer.ToString()), ((long)validator["Document_Id"], (string)validator["Validator_User"]));
            // Reviewers are asked to validate, publishers to publish; on publishing the author, assignees and reviewers are told.
            Assert.Equal(new[] { AppNotificationNames.DocumentNeedsToBePublished, AppNotificationNames.DocumentNeedsValidation }, await NotifiedAsync(_reviewer));
            foreach (var user in new[] { _author, _assignee, _publisher })
            {
                Assert.Equal(new[] { AppNotificationNames.DocumentNeedsToBePublished }, await NotifiedAsync(user));
            }
        }

        [Fact]
        public async Task Rejection_by_the_author_returns_to_draft_and_by_anyone_else_to_pending_approval()
        {
            // Both definitions start Validated with the same author; only the user who rejects
            // differs.
            Action<DocumentDefinition> validated = d => { d.ZohoAuthorUserId = _author.ToString(); d.Status = Validated; };
            var byAuthor = (await NewDefinitionAsync(validated)).Id;
            var byReviewer = (await NewDefinitionAsync(validated)).Id;

            // The session user is still the author here.
            await Uow(() => Manager.RejectValidationDocument(byAuthor, "author Test"));
            AbpSession.UserId = _reviewer;
            await Uow(() => Manager.RejectValidationDocument(byReviewer, "reviewer Test"));

            Assert.Equal((Draft, PendingApproval), ((await GetAsync(byAuthor)).Status, (await GetAsync(byReviewer)).Status));
            // Only the author's rejection notifies: the author (as author and as the one rejecting) and the assignees.
            Assert.Equal(new[] { AppNotificationNames.NewMessage, AppNotificationNames.NewMessage }, await NotifiedAsync(_author));
            Assert.Equal(new[] { AppNotificationNames.DocumentNeedsValidation }, await NotifiedAsync(_assignee));
            // The reviewer's rejection sends nothing, not even to the reviewer.
            Assert.Empty(await NotifiedAsync(_reviewer));
        }

        [Fact]
        public async Task New_version_from_the_writer_export_fills_the_note_and_archives_the_old_version()
        {
            var writerId = await WriterDocumentAsync();
            // ZohoId names the Writer document to export. The area and level are expected to carry
            // over to the new version.
            var old = await NewDefinitionAsync(d => { d.ZohoId = writerId; d.AreaUnitKey = 10; d.LevelKey = 1; });
            await Uow(() => Manager.CreateOrUpdateDistribution(old.Id, new List<long> { 10 }, new List<long> { 1, 2 }));

            // The returned definition is reread so the assertions see saved values.
            var next = await GetAsync((await Uow(() => Manager.NewDocumentVersion(old.Id, Effective.AddYears(1), _publisher))).Id);

            // The new version keeps the code, adds one to the version, takes the given user as
            // author and points back to the old definition.
            Assert.Equal((old.Code, old.Version + 1, _publisher, 10L, 1L, old.Id), (next.Code, next.Version, next.AuthorId.Value, next.AreaUnitKey.Value, next.LevelKey.Value, next.ReplaceDocumentVersionId.Value));
            var archived = await GetAsync(old.Id);
            // The old version is disabled and given the Archieved status.
            Assert.Equal((false, Archieved), (archived.IsEnabled, archived.Status));

            var uploaded = _zoho.Files.Single(f => f.ResourceId == next.ZohoFileId);
            // The file name joins type name, version, definition name and the new effective date
            // in brackets. The {USER_NOTE} placeholder split across two runs is replaced with the
            // description.
            Assert.Equal(("Policy v2 Privacy [01/02/2025].docx", "Note: Approved by board."), (uploaded.FileName, Text(uploaded.Content)));
            Assert.Contains(_zoho.Documents, d => d.ResourceId == next.ZohoFileId && d.NewVersion && d.UserId == _publisher.ToString());
            await Uow(async () =>
            {
                // The exported bytes are kept as a binary object whose description is the Writer
                // document Id.
                Assert.Equal(uploaded.Content, (await Resolve<IRepository<BinaryObject, Guid>>().SingleAsync(b => b.Description == writerId)).Bytes);
                // Distribution levels and units are copied to the new version.
                Assert.Equal(new long[] { 1, 2 }, All<DocumentDistributionLevel>().Where(l => l.DocumentId == next.Id).Select(l => l.LevelId).OrderBy(l => l));
                Assert.Equal(10, All<DocumentDistributionOu>().Single(o => o.DocumentId == next.Id).OrganizationUnitId);
            });
        }

        [Fact]
        public async Task New_version_prefers_the_stored_file_and_rewrites_it()
        {
            // The template is saved locally, and the definition refers to it by its Guid as
            // ZohoFileId.
            var file = new BinaryObject { TenantId = TenantId, Bytes = Docx() };
            await Uow(() => Resolve<IBinaryObjectManager>().SaveAsync(file));
            var old = await NewDefinitionAsync(d => d.ZohoFileId = file.Id.ToString());

            var created = await Uow(() => Manager.NewDocumentVersion(old.Id, Effective, _author));

            // The stored file itself is rewritten with the note filled in, and the same bytes are
            // uploaded.
            var stored = await Uow(() => Resolve<IBinaryObjectManager>().GetOrNullAsync(file.Id));
            Assert.Equal("Note: Approved by board.", Text(stored.Bytes));
            Assert.Equal(stored.Bytes, _zoho.Files.Single(f => f.ResourceId == created.ZohoFileId).Content);
            // No download request was made, so the Writer export was not used when a stored file
            // exists.
            Assert.DoesNotContain(_zoho.Requests, r => r.Path.Contains("download"));
        }

        [Fact]
        public async Task Test_definition_adds_changes_and_removes_questions_and_answers()
        {
            var id = (await NewDefinitionAsync()).Id;
            // Id 0 marks a new question or answer; an existing Id updates that row.
            DocumentTestQuestionDefinition Q(string text, long questionId, params DocumentTestAnswerDefinition[] answers) => new DocumentTestQuestionDefinition { Id = questionId, DocumentId = id, Question = text, Answers = answers.ToList() };
            DocumentTestAnswerDefinition A(string text, bool correct, long answerId = 0) => new DocumentTestAnswerDefinition { Id = answerId, Answer = text, IsCorrect = correct };

            await Uow(() => Manager.CreateOrUpdateDocumentTestDefinition(id, new List<DocumentTestQuestionDefinition> { Q("Q1", 0, A("a", true), A("b", false)), Q("Q2", 0, A("c", true)) }));
            var q1 = await Uow(() => All<DocumentTestQuestionDefinition>().Include(q => q.Answers).SingleAsync(q => q.Question == "Q1"));
            var kept = q1.Answers.Single(a => a.Answer == "a").Id;

            // Q2 is left out and removed, answer b is dropped, answer a is updated in place under
            // its old Id, and d is added.
            await Uow(() => Manager.CreateOrUpdateDocumentTestDefinition(id, new List<DocumentTestQuestionDefinition> { Q("Q1 changed", q1.Id, A("a changed", false, kept), A("d", true)) }));

            await Uow(async () =>
            {
                Assert.Equal("Q1 changed", (await All<DocumentTestQuestionDefinition>().SingleAsync(q => q.DocumentId == id)).Question);
                var answers = All<DocumentTestAnswerDefinition>().Where(a => a.QuestionId == q1.Id).OrderBy(a => a.Answer).ToList();
                // Each answer is checked as its text, whether it is correct, and whether it kept
                // the original Id.
                Assert.Equal(new[] { ("a changed", false, true), ("d", true, false) }, answers.Select(a => (a.Answer, a.IsCorrect, a.Id == kept)));
            });
        }

        [Fact]
        public async Task Distribution_becomes_exactly_the_given_levels_and_units()
        {
            var id = (await NewDefinitionAsync()).Id;
            // Level 2 given twice ends up as a single row.
            await Uow(() => Manager.CreateOrUpdateDistribution(id, new List<long> { 10, 11 }, new List<long> { 1, 2, 2 }));
            // The second call replaces the first rather than merging: level 1 and unit 10 go, and
            // unit 12 is added.
            await Uow(() => Manager.CreateOrUpdateDistribution(id, new List<long> { 11, 12 }, new List<long> { 2 }));

            await Uow(async () =>
            {
                Assert.Equal(new long[] { 2 }, await All<DocumentDistributionLevel>().Where(l => l.DocumentId == id).Select(l => l.LevelId).ToArrayAsync());
                Assert.Equal(new long[] { 11, 12 }, await All<DocumentDistributionOu>().Where(o => o.DocumentId == id).Select(o => o.OrganizationUnitId).OrderBy(o => o).ToArrayAsync());
            });
        }

        [Fact]
        public async Task Zoho_creator_records_are_created_edited_and_read_with_valid_json()
        {
            var zoho = Resolve<IZohoApiIntegratorService>();
            var file = new BinaryObject { TenantId = TenantId, Bytes = Docx() };
            await Uow(() => Resolve<IBinaryObjectManager>().SaveAsync(file));
            // The document links a stored file through DocumentId and carries two characteristics,
            // each with its own Id and external record id.
            var document = new DocumentDefinition { Name = "Traits", Logic = "L2", DocumentId = file.Id };
            document.Characteristics.Add(new DocumentCharacteristic { Id = 3, ExternalRecordId = 7 });
            document.Characteristics.Add(new DocumentCharacteristic { Id = 4, ExternalRecordId = 9 });

            await Uow(async () =>
            {
                // A name with quotes and no characteristics checks that the JSON sent is escaped
                // and the characteristic list is empty.
                await zoho.CreateDocument(null, new DocumentDefinition { Name = "No \"traits\"", Logic = "L1" });
                // Creator returns the new record's Id under data.ID, which is kept as ExternalId
                // for the edit.
                document.ExternalId = (long)JObject.Parse(await zoho.CreateDocument(null, document))["data"]["ID"];
                // On create, the record lists the characteristics' own Ids, 3 and 4.
                Assert.Equal(new long[] { 3, 4 }, JObject.Parse(_zoho.GetRecords(Records)[1])["Characteristic_Title"].Values<long>());
                document.Name = "Traits v2";
                await zoho.EditDocument(null, document);
            });

            var records = _zoho.GetRecords(Records).Select(JObject.Parse).ToList();
            Assert.Equal(("No \"traits\"", 0, "Traits v2"), ((string)records[0]["Title_Document"], records[0]["Characteristic_Title"].Count(), (string)records[1]["Title_Document"]));
            // After the edit, the same field holds the external record ids, 7 and 9.
            Assert.Equal(new long[] { 7, 9 }, records[1]["Characteristic_Title"].Values<long>());
            // The edit uploads the linked stored file under the new name plus .docx.
            Assert.Equal(file.Bytes, _zoho.Files.Single(f => f.FileName == "Traits v2.docx").Content);

            // ReadDocument reads another Creator application; its record is put there first.
            using (var http = new HttpClient())
            {
                // Uses the same OAuth header value the server was built to accept.
                http.DefaultRequestHeaders.Add("Authorization", "Zoho-oauthtoken tok");
                var added = await http.PostAsync(_zoho.CreatorApiUrl("solravel") + "consultorlegal/GestorDocumentos/DocumentManager/add", new StringContent("{\"Title_Document\":\"Kept\"}"));
                document.ExternalId = (long)JObject.Parse(await added.Content.ReadAsStringAsync())["data"]["ID"];
            }
            // ReadDocument looks up the record by ExternalId in that other application and returns
            // the response JSON.
            Assert.Equal("Kept", (string)JObject.Parse(await Uow(() => zoho.ReadDocument(document)))["data"]["Title_Document"]);
        }
    }
}
