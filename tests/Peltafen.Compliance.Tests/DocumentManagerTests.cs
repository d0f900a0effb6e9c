using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Abp.Configuration;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Authorization.Users;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Documents;
using Peltafen.Compliance.Documents.Zoho;
using Peltafen.Compliance.OrganizationUnitEx;
using Peltafen.Compliance.Storage;
using Peltafen.Compliance.Stubs.Zoho;
using Xunit;

namespace Peltafen.Compliance.Tests
{
    public class DocumentManagerTests : ComplianceTestBase
    {
        private const int TenantId = 1;
        private static readonly DateTime Effective = new DateTime(2024, 2, 1);
        private readonly ZohoStandInServer _zoho = new ZohoStandInServer("tok");
        private long _author, _assignee, _reviewer, _publisher, _typeId;

        public DocumentManagerTests()
        {
            AbpSession.TenantId = TenantId;
            // Application settings are written in a host unit of work: the setting store saves only when the
            // outer unit of work completes, and a tenant unit of work would give the rows its tenant.
            WithUnitOfWorkAsync(null, async () =>
            {
                var settings = Resolve<ISettingManager>();
                await settings.ChangeSettingForApplicationAsync(ZohoSettingNames.CreatorDebugApiUrl, _zoho.CreatorApiUrl("solravel"));
                await settings.ChangeSettingForApplicationAsync(ZohoSettingNames.CreatorApiUrl, _zoho.CreatorApiUrl("winsolravel"));
                await settings.ChangeSettingForApplicationAsync(ZohoSettingNames.WriterApiUrl, _zoho.WriterApiUrl);
                await settings.ChangeSettingForApplicationAsync(ZohoSettingNames.WorkDriveApiUrl, _zoho.WorkDriveApiUrl);
                await settings.ChangeSettingForApplicationAsync(ZohoSettingNames.OAuthToken, "tok");
            }).GetAwaiter().GetResult();
            Uow(async () =>
            {
                _author = await NewUserAsync("author");
                _assignee = await NewUserAsync("assignee");
                _reviewer = await NewUserAsync("reviewer");
                _publisher = await NewUserAsync("publisher");
                _typeId = await Resolve<IRepository<DocumentType, long>>().InsertAndGetIdAsync(new DocumentType
                {
                    TenantId = TenantId,
                    Name = "Policy",
                    Users = new List<UserDocumentType>
                    {
                        new UserDocumentType { UserId = _assignee, UserDocumentTypePermission = UserDocumentTypePermission.Assignee },
                        new UserDocumentType { UserId = _reviewer, UserDocumentTypePermission = UserDocumentTypePermission.Reviewer },
                        new UserDocumentType { UserId = _publisher, UserDocumentTypePermission = UserDocumentTypePermission.Publisher }
                    }
                });
            }).GetAwaiter().GetResult();
            AbpSession.UserId = _author;
        }

        public override void Dispose()
        {
            _zoho.Dispose();
            base.Dispose();
        }

        private IDocumentManager Manager => Resolve<IDocumentManager>();
        private IRepository<DocumentDefinition, long> Definitions => Resolve<IRepository<DocumentDefinition, long>>();

        private Task Uow(Func<Task> action) => WithUnitOfWorkAsync(TenantId, action);

        private async Task<long> NewUserAsync(string name, bool active = true)
        {
            var user = new User { TenantId = TenantId, UserName = name, Name = name, Surname = "Test", EmailAddress = name + "@peltafen.test", IsActive = active };
            user.SetNormalizedNames();
            Assert.True((await Resolve<UserManager>().CreateAsync(user)).Succeeded);
            await Resolve<IUnitOfWorkManager>().Current.SaveChangesAsync();
            return user.Id;
        }

        private async Task<DocumentDefinition> NewDefinitionAsync(Action<DocumentDefinition> setup = null, string name = "Privacy")
        {
            DocumentDefinition definition = null;
            await Uow(async () =>
            {
                definition = await Manager.CreateDocumentDefinition(TenantId, name, Effective, _typeId, _author, "Approved by board");
                setup?.Invoke(definition);
            });
            return definition;
        }

        private async Task<DocumentDefinition> GetAsync(long id)
        {
            DocumentDefinition definition = null;
            await Uow(async () => definition = await Definitions.GetAsync(id));
            return definition;
        }

        private async Task AsUser(long userId, Func<Task> action)
        {
            AbpSession.UserId = userId;
            await Uow(action);
        }

        /// <summary>A .docx whose text holds {USER_NOTE} split over two runs, as Word may write it.</summary>
        private static byte[] Docx()
        {
            using var stream = new MemoryStream();
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                Entry(zip, "[Content_Types].xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/></Types>");
                Entry(zip, "word/document.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body><w:p><w:r><w:t>Note: {USER_</w:t></w:r><w:r><w:t>NOTE}.</w:t></w:r></w:p></w:body></w:document>");
            }
            return stream.ToArray();
        }

        private static void Entry(ZipArchive zip, string name, string text)
        {
            using var writer = new StreamWriter(zip.CreateEntry(name).Open());
            writer.Write(text);
        }

        private static string Text(byte[] docx)
        {
            using var zip = new ZipArchive(new MemoryStream(docx));
            return string.Concat(System.Xml.Linq.XDocument.Load(zip.GetEntry("word/document.xml").Open()).Descendants().Where(e => e.Name.LocalName == "t").Select(e => e.Value));
        }

        /// <summary>Uploads a .docx to the stand-in's WorkDrive and imports it into Writer; returns the Writer id.</summary>
        private async Task<string> WriterDocumentAsync()
        {
            string id = null;
            await Uow(async () =>
            {
                var zoho = Resolve<IZohoApiIntegratorService>();
                var resource = (await zoho.UploadFileToZohoWorkDrive(Docx(), "source.docx")).data.attributes.resource_id;
                await zoho.ImportDocumentFileToZoho(resource, "source", _author.ToString(), false, "seed");
                id = _zoho.Documents.Single(d => d.ResourceId == resource).DocumentId;
            });
            return id;
        }

        [Fact]
        public async Task Definition_is_created_updated_by_both_overloads_and_soft_deleted()
        {
            var first = await NewDefinitionAsync();
            var second = await NewDefinitionAsync();
            Assert.Equal(1, first.Code);
            Assert.Equal(2, second.Code);

            var later = Effective.AddMonths(1);
            await Uow(() => Manager.UpdateDocumentDefinition(first.Id, later, _author, "Reviewed"));
            await Uow(() => Manager.UpdateDocumentDefinition(second.Id, later, _author, "Renamed", "Other"));
            first = await GetAsync(first.Id);
            second = await GetAsync(second.Id);
            Assert.Equal((later, "Reviewed", "Privacy"), (first.EffectiveDate, first.Description, first.Name));
            Assert.Equal((later, "Other", "Renamed"), (second.EffectiveDate, second.Description, second.Name));

            await Uow(async () => await Manager.DeleteDocumentDefinition(await Definitions.GetAsync(first.Id)));
            await Uow(async () =>
            {
                Assert.Null(await Definitions.FirstOrDefaultAsync(first.Id));
                using (Resolve<IUnitOfWorkManager>().Current.DisableFilter(Abp.Domain.Uow.AbpDataFilters.SoftDelete))
                {
                    Assert.True((await Definitions.GetAsync(first.Id)).IsDeleted);
                }
            });
        }

        [Fact]
        public async Task Definition_without_name_is_named_after_its_type()
        {
            var definition = await NewDefinitionAsync(name: null);
            Assert.Equal("Document Policy", definition.Name);
        }

        [Fact]
        public async Task Employee_count_is_the_users_of_the_units_of_the_area_and_level()
        {
            await Uow(async () =>
            {
                var inactive = await NewUserAsync("inactive", false);
                var details = Resolve<IRepository<OrganizationUnitDetails, long>>();
                await details.InsertAsync(new OrganizationUnitDetails { TenantId = TenantId, OrganizationUnitId = 10, LevelId = 1 });
                await details.InsertAsync(new OrganizationUnitDetails { TenantId = TenantId, OrganizationUnitId = 11, LevelId = 2 });
                var members = Resolve<IRepository<UserOrganizationUnit, long>>();
                foreach (var (user, unit) in new[] { (_author, 10L), (inactive, 10L), (_reviewer, 11L), (_reviewer, 10L) })
                {
                    await members.InsertAsync(new UserOrganizationUnit { TenantId = TenantId, UserId = user, OrganizationUnitId = unit });
                }
            });

            await Uow(async () =>
            {
                Assert.Equal(3, await Manager.GetTotalEmployeesByAreaUnit(10, 1, TenantId));
                Assert.Equal(2, await Manager.GetTotalEmployeesByAreaUnit(10, 1, TenantId, true));
                Assert.Equal(0, await Manager.GetTotalEmployeesByAreaUnit(10, 2, TenantId));
                Assert.Equal(3, await Manager.GetTotalEmployeesByAreaUnit(null, null, TenantId));
            });
        }

        [Fact]
        public async Task Edit_opens_a_writer_session_and_read_appends_the_read_token()
        {
            var writerId = await WriterDocumentAsync();
            var definition = await NewDefinitionAsync(d => d.ZohoWriterId = writerId);

            await Uow(async () => await Manager.EditDocument(await Definitions.GetAsync(definition.Id), _reviewer));
            definition = await GetAsync(definition.Id);
            var session = _zoho.Sessions.Single();
            Assert.Equal((writerId, _reviewer.ToString()), (session.DocumentId, session.UserId));
            Assert.Equal(session.SessionId, definition.ZohoSessionId);
            Assert.Contains(writerId, definition.ZohoEmbedUrl);
            Assert.Equal(DocumentDefinitionStatus.Editing, definition.Status);

            var embedUrl = definition.ZohoEmbedUrl;
            await Uow(async () => definition = await Manager.ReadDocument(definition));
            Assert.Equal(embedUrl + "&token=" + _zoho.ReadTokenOf(writerId), definition.ZohoEmbedUrl);
        }

        [Fact]
        public async Task Review_path_goes_from_pending_approval_to_published()
        {
            var id = (await NewDefinitionAsync(d => d.ZohoAuthorUserId = _author.ToString())).Id;

            await AsUser(_author, () => Manager.SendDocumentToValidate(id));
            Assert.Equal(DocumentDefinitionStatus.PendingApproval, (await GetAsync(id)).Status);

            await AsUser(_reviewer, () => Manager.ValidateDocument(id));
            Assert.Equal(DocumentDefinitionStatus.Validated, (await GetAsync(id)).Status);
            var validator = JObject.Parse(_zoho.GetRecords("solravel/sistemacumplimiento/DocumentValidator").Single());
            Assert.Equal((id, _reviewer.ToString()), ((long)validator["Document_Id"], (string)validator["Validator_User"]));

            await AsUser(_author, () => Manager.SendDocumentToPublish(id));
            Assert.Equal(DocumentDefinitionStatus.PendingPublication, (await GetAsync(id)).Status);

            await AsUser(_publisher, () => Manager.PublishDocument(id));
            Assert.Equal(DocumentDefinitionStatus.Publised, (await GetAsync(id)).Status);
        }

        [Fact]
        public async Task Rejection_by_the_author_returns_to_draft_and_by_anyone_else_to_pending_approval()
        {
            Action<DocumentDefinition> validated = d => { d.ZohoAuthorUserId = _author.ToString(); d.Status = DocumentDefinitionStatus.Validated; };
            var byAuthor = (await NewDefinitionAsync(validated)).Id;
            var byReviewer = (await NewDefinitionAsync(validated)).Id;

            await AsUser(_author, () => Manager.RejectValidationDocument(byAuthor, "author Test"));
            await AsUser(_reviewer, () => Manager.RejectValidationDocument(byReviewer, "reviewer Test"));

            Assert.Equal(DocumentDefinitionStatus.Draft, (await GetAsync(byAuthor)).Status);
            Assert.Equal(DocumentDefinitionStatus.PendingApproval, (await GetAsync(byReviewer)).Status);
        }

        [Fact]
        public async Task New_version_from_the_writer_export_fills_the_note_and_archives_the_old_version()
        {
            var writerId = await WriterDocumentAsync();
            var old = await NewDefinitionAsync(d => { d.ZohoId = writerId; d.AreaUnitKey = 10; d.LevelKey = 1; });
            await Uow(() => Manager.CreateOrUpdateDistribution(old.Id, new List<long> { 10 }, new List<long> { 1, 2 }));

            DocumentDefinition created = null;
            await Uow(async () => created = await Manager.NewDocumentVersion(old.Id, Effective.AddYears(1), _publisher));

            var next = await GetAsync(created.Id);
            Assert.Equal((old.Code, old.Version + 1, _publisher, 10L, 1L, old.Id), (next.Code, next.Version, next.AuthorId.Value, next.AreaUnitKey.Value, next.LevelKey.Value, next.ReplaceDocumentVersionId.Value));
            var archived = await GetAsync(old.Id);
            Assert.Equal((false, DocumentDefinitionStatus.Archieved), (archived.IsEnabled, archived.Status));

            var uploaded = _zoho.Files.Single(f => f.ResourceId == next.ZohoFileId);
            Assert.Equal("Policy v2 Privacy [01/02/2025].docx", uploaded.FileName);
            Assert.Equal("Note: Approved by board.", Text(uploaded.Content));
            Assert.Contains(_zoho.Documents, d => d.ResourceId == next.ZohoFileId && d.NewVersion && d.UserId == _publisher.ToString());
            await Uow(async () =>
            {
                var stored = Resolve<IRepository<BinaryObject, Guid>>().GetAll().Single(b => b.Description == writerId);
                Assert.Equal(uploaded.Content, stored.Bytes);
                Assert.Equal(new long[] { 1, 2 }, Resolve<IRepository<DocumentDistributionLevel, long>>().GetAll().Where(l => l.DocumentId == next.Id).Select(l => l.LevelId).OrderBy(l => l).ToArray());
                Assert.Equal(10, Resolve<IRepository<DocumentDistributionOu, long>>().GetAll().Single(o => o.DocumentId == next.Id).OrganizationUnitId);
            });
        }

        [Fact]
        public async Task New_version_prefers_the_stored_file_and_rewrites_it()
        {
            var file = new BinaryObject { TenantId = TenantId, Bytes = Docx(), Description = "mine" };
            await Uow(() => Resolve<IBinaryObjectManager>().SaveAsync(file));
            var old = await NewDefinitionAsync(d => d.ZohoFileId = file.Id.ToString());

            DocumentDefinition created = null;
            await Uow(async () => created = await Manager.NewDocumentVersion(old.Id, Effective, _author));

            BinaryObject stored = null;
            await Uow(async () => stored = await Resolve<IBinaryObjectManager>().GetOrNullAsync(file.Id));
            Assert.Equal("Note: Approved by board.", Text(stored.Bytes));
            Assert.Equal(stored.Bytes, _zoho.Files.Single(f => f.ResourceId == created.ZohoFileId).Content);
            Assert.DoesNotContain(_zoho.Requests, r => r.Path.Contains("download"));
        }

        [Fact]
        public async Task Test_definition_adds_changes_and_removes_questions_and_answers()
        {
            var id = (await NewDefinitionAsync()).Id;
            var questions = Resolve<IRepository<DocumentTestQuestionDefinition, long>>();
            DocumentTestAnswerDefinition Answer(string text, bool correct, long answerId = 0) => new DocumentTestAnswerDefinition { Id = answerId, Answer = text, IsCorrect = correct };

            await Uow(() => Manager.CreateOrUpdateDocumentTestDefinition(id, new List<DocumentTestQuestionDefinition>
            {
                new DocumentTestQuestionDefinition { DocumentId = id, Question = "Q1", Answers = new List<DocumentTestAnswerDefinition> { Answer("a", true), Answer("b", false) } },
                new DocumentTestQuestionDefinition { DocumentId = id, Question = "Q2", Answers = new List<DocumentTestAnswerDefinition> { Answer("c", true) } }
            }));

            DocumentTestQuestionDefinition q1 = null;
            await Uow(async () => q1 = await questions.GetAll().Include(q => q.Answers).SingleAsync(q => q.Question == "Q1"));
            var kept = q1.Answers.Single(a => a.Answer == "a");

            await Uow(() => Manager.CreateOrUpdateDocumentTestDefinition(id, new List<DocumentTestQuestionDefinition>
            {
                new DocumentTestQuestionDefinition { Id = q1.Id, DocumentId = id, Question = "Q1 changed", Answers = new List<DocumentTestAnswerDefinition> { Answer("a changed", false, kept.Id), Answer("d", true) } }
            }));

            await Uow(async () =>
            {
                var left = await questions.GetAll().Include(q => q.Answers).Where(q => q.DocumentId == id).ToListAsync();
                var question = Assert.Single(left);
                Assert.Equal("Q1 changed", question.Question);
                var answers = Resolve<IRepository<DocumentTestAnswerDefinition, long>>().GetAll().Where(a => a.QuestionId == q1.Id).OrderBy(a => a.Answer).ToList();
                Assert.Equal(new[] { ("a changed", false, kept.Id), ("d", true, answers[1].Id) }, answers.Select(a => (a.Answer, a.IsCorrect, a.Id)));
            });
        }

        [Fact]
        public async Task Distribution_becomes_exactly_the_given_levels_and_units()
        {
            var id = (await NewDefinitionAsync()).Id;
            await Uow(() => Manager.CreateOrUpdateDistribution(id, new List<long> { 10, 11 }, new List<long> { 1, 2, 2 }));
            await Uow(() => Manager.CreateOrUpdateDistribution(id, new List<long> { 11, 12 }, new List<long> { 2 }));

            await Uow(async () =>
            {
                Assert.Equal(new long[] { 2 }, await Resolve<IRepository<DocumentDistributionLevel, long>>().GetAll().Where(l => l.DocumentId == id).Select(l => l.LevelId).ToArrayAsync());
                Assert.Equal(new long[] { 11, 12 }, await Resolve<IRepository<DocumentDistributionOu, long>>().GetAll().Where(o => o.DocumentId == id).Select(o => o.OrganizationUnitId).OrderBy(o => o).ToArrayAsync());
            });
        }

        [Fact]
        public async Task Zoho_creator_records_are_created_edited_and_read_with_valid_json()
        {
            var zoho = Resolve<IZohoApiIntegratorService>();
            var file = new BinaryObject { TenantId = TenantId, Bytes = Docx() };
            await Uow(() => Resolve<IBinaryObjectManager>().SaveAsync(file));
            var bare = new DocumentDefinition { Name = "No \"traits\"", Logic = "L1" };
            var document = new DocumentDefinition { Name = "Traits", Logic = "L2", DocumentId = file.Id };
            document.Characteristics.Add(new DocumentCharacteristic { Id = 3, ExternalRecordId = 7 });
            document.Characteristics.Add(new DocumentCharacteristic { Id = 4, ExternalRecordId = 9 });

            await Uow(async () =>
            {
                await zoho.CreateDocument(null, bare);
                document.ExternalId = (long)JObject.Parse(await zoho.CreateDocument(null, document))["data"]["ID"];
                document.Name = "Traits v2";
                await zoho.EditDocument(null, document);
            });

            var records = _zoho.GetRecords("solravel/sistemacumplimiento/DocumentManager").Select(JObject.Parse).ToList();
            Assert.Equal(("No \"traits\"", 0), ((string)records[0]["Title_Document"], records[0]["Characteristic_Title"].Count()));
            Assert.Equal("Traits v2", (string)records[1]["Title_Document"]);
            Assert.Equal(new long[] { 7, 9 }, records[1]["Characteristic_Title"].Values<long>());
            Assert.Equal(file.Bytes, _zoho.Files.Single(f => f.FileName == "Traits v2.docx").Content);

            using (var http = new HttpClient())
            {
                http.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", "Zoho-oauthtoken tok");
                var added = await http.PostAsync(_zoho.CreatorApiUrl("solravel") + "consultorlegal/GestorDocumentos/DocumentManager/add", new StringContent("{\"data\":{\"Title_Document\":\"Kept\"}}", Encoding.UTF8, "application/json"));
                document.ExternalId = (long)JObject.Parse(await added.Content.ReadAsStringAsync())["data"]["ID"];
            }
            string read = null;
            await Uow(async () => read = await zoho.ReadDocument(document));
            Assert.Equal("Kept", (string)JObject.Parse(read)["data"]["Title_Document"]);
        }
    }
}
