/*
 * Checks the EF Core mapping against the in-memory SQLite database and the multi-tenant data
 * filter. A generic helper inserts an entity in one unit of work and reads it back by Id in
 * another, optionally eager-loading one navigation; it runs for one entity from each domain
 * folder. The tenant test writes rows under tenants 1 and 2, checks that each tenant sees only its
 * own, and checks that SetTenantId switches the filter inside a host unit of work.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Abp;
using Abp.Application.Editions;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Organizations;
using Microsoft.Data.Sqlite;
using Peltafen.Compliance.Alerts.Operational;
using Peltafen.Compliance.Authorization.Delegation;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Chat;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Data.Capture;
using Peltafen.Compliance.Documents;
using Peltafen.Compliance.Friendships;
using Peltafen.Compliance.Grids;
using Peltafen.Compliance.Internals;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.OrganizationUnitEx;
using Peltafen.Compliance.Parameterization.Geo;
using Peltafen.Compliance.People;
using Peltafen.Compliance.People.Customers;
using Peltafen.Compliance.RiskMatrix.Operational;
using Peltafen.Compliance.Storage;
using Peltafen.Compliance.Workflows;
using Xunit;

namespace Peltafen.Compliance.Tests
{
    public class DataLayerTests : ComplianceTestBase
    {
        [Fact]
        public async Task One_entity_of_each_folder_saves_and_reads_back_with_its_relation()
        {
            // One byte array serves both the attachment's blob and the standalone binary object.
            var bytes = new byte[] { 1, 2, 3 };
            // Related objects are new, so the insert cascades them. The include check then proves
            // the foreign key was stored and resolves back.
            await RoundTrip<AlertAttachment, long>(new AlertAttachment { TenantId = 1, AlertId = 1, Description = "scan", BinaryObject = new BinaryObject { Bytes = bytes } }, a => a.BinaryObject);
            await RoundTrip<Sucursal, int>(new Sucursal { TenantId = 1, Name = "Centro", Empresa = new Empresa { TenantId = 1, Name = "Acme" } }, s => s.Empresa);
            await RoundTrip<ImportConfiguration, long>(new ImportConfiguration { TenantId = 1, Name = "in", RepositoryName = "Person", OriginKind = OriginKind.Database, SerializedImportConfiguration = "{}" });
            await RoundTrip<DocumentDefinition, long>(new DocumentDefinition { Name = "Policy", Version = 1, EffectiveDate = DateTime.Today, DocumentType = new DocumentType { Name = "Manual" } }, d => d.DocumentType);
            await RoundTrip<GridConfig, long>(new GridConfig { GridConfigName = "mine", GridID = "alerts", CreatedBy = new User { UserName = "grid", EmailAddress = "grid@x.test" } }, g => g.CreatedBy);
            // Flag uses a string key set by the caller, as do WorkflowDefinitionOU and, with a
            // Guid, BinaryObject.
            await RoundTrip<Flag, string>(new Flag { Id = "Seeded", Value = "1" });
            await RoundTrip<Tenant, int>(new Tenant("acme", "Acme") { Edition = new Edition("Standard") }, t => t.Edition);
            await RoundTrip<OrganizationUnitDetails, long>(new OrganizationUnitDetails { OrganizationUnitId = 1, Description = "HQ" });
            await RoundTrip<State, long>(new State { Name = "Cordoba", Country = new Country { Name = "Argentina", SwiftCode = "AR" } }, s => s.Country);
            await RoundTrip<Person, long>(new Person { TenantId = 1, Identification = "20-1", Name = "Ana", IdentificationType = new IdentificationType { TenantId = 1, Name = "DNI" } }, p => p.IdentificationType);
            await RoundTrip<RiskAssessmentConcept, long>(new RiskAssessmentConcept { Index = 1, Igr = 2, Ponderacion = 0.5m, Assessment = new RiskAssessment { TenantId = 1, PersonId = 1, MatrixId = 1, Igr = 2, PonderacionTotal = 1m } }, c => c.Assessment);
            await RoundTrip<BinaryObject, Guid>(new BinaryObject { Id = Guid.NewGuid(), Bytes = bytes });
            await RoundTrip<WorkflowDefinitionOU, string>(new WorkflowDefinitionOU { Id = "wf-ou", WorkflowId = "wf", TenantId = 1, OrganizationUnit = new OrganizationUnit { Code = "00001", DisplayName = "Compliance" } }, w => w.OrganizationUnit);
            // Friendship and ChatMessage are built through constructors from user identifiers with
            // no tenant.
            await RoundTrip<Friendship, long>(new Friendship(new UserIdentifier(null, 1), new UserIdentifier(null, 2), null, "bob", null, FriendshipState.Accepted));
            await RoundTrip<ChatMessage, long>(new ChatMessage(new UserIdentifier(null, 1), new UserIdentifier(null, 2), FriendshipState.Accepted, ChatSide.Sender, "hi", null));
            await RoundTrip<UserDelegation, long>(new UserDelegation { SourceUserId = 1, TargetUserId = 2, StartTime = DateTime.Today, EndTime = DateTime.Today.AddDays(1) });

            // An enum on an nvarchar column is kept by its member name.
            using var command = Resolve<SqliteConnection>().CreateCommand();
            // Raw SQL on the shared connection sees the stored column text, without EF's
            // conversion back to the enum.
            command.CommandText = "SELECT OriginKind FROM ImportConfiguration";
            Assert.Equal(nameof(OriginKind.Database), command.ExecuteScalar());
        }

        /// <summary>
        /// Inserts in one unit of work and reads in a second. The read therefore comes from the
        /// database rather than the first context's tracker, and NotSame proves a fresh instance.
        /// </summary>
        private async Task RoundTrip<TEntity, TKey>(TEntity entity, Expression<Func<TEntity, object>> include = null)
            where TEntity : class, IEntity<TKey>
        {
            var repository = Resolve<IRepository<TEntity, TKey>>();
            await WithUnitOfWorkAsync(() => repository.InsertAsync(entity));

            // TKey is generic, so the Id filter is built as an expression tree EF can translate.
            // For Flag it becomes x => x.Id == "Seeded", with the constant typed as string.
            var parameter = Expression.Parameter(typeof(TEntity));
            var byId = Expression.Lambda<Func<TEntity, bool>>(
                Expression.Equal(Expression.Property(parameter, nameof(IEntity<TKey>.Id)), Expression.Constant(entity.Id, typeof(TKey))), parameter);
            await WithUnitOfWorkAsync(() =>
            {
                // Single fails if no row, or more than one row, matches the Id.
                var read = (include == null ? repository.GetAll() : repository.GetAllIncluding(include)).Single(byId);
                Assert.NotSame(entity, read);
                if (include != null)
                {
                    // Compiling the include expression reads the navigation off the loaded entity.
                    // Null would mean the relation was not stored or not loaded.
                    Assert.NotNull(include.Compile()(read));
                }

                // The body is synchronous, so a completed task satisfies the unit-of-work
                // callback.
                return Task.CompletedTask;
            });
        }

        [Fact]
        public async Task Tenant_rows_are_hidden_from_other_tenants_and_reached_through_SetTenantId()
        {
            var repository = Resolve<IRepository<Level, long>>();
            // Level is inserted without a TenantId. The later check that it reads back as 1 shows
            // the unit of work's tenant is applied on insert.
            await WithUnitOfWorkAsync(1, () => repository.InsertAsync(new Level { Name = "Tenant one" }));
            await WithUnitOfWorkAsync(2, () => repository.InsertAsync(new Level { Name = "Tenant two" }));
            var documents = Resolve<IRepository<CustomerDocument, long>>();
            // Each tenant gets a document whose customer, person, identification type and document
            // type all carry that tenant, so the filter is exercised on every table.
            foreach (var tenant in new[] { 1, 2 })
            {
                var person = new Person { TenantId = tenant, Identification = "20-" + tenant, Name = "Ana", IdentificationType = new IdentificationType { TenantId = tenant, Name = "DNI" } };
                await WithUnitOfWorkAsync(tenant, () => documents.InsertAsync(new CustomerDocument
                {
                    TenantId = tenant, Description = "Tenant " + tenant, Estado = DocumentState.Received,
                    DocumentType = new Descriptive { TenantId = tenant, Description = "DNI", PartitionKey = "DocumentType" },
                    Customer = new Customer { TenantId = tenant, Person = person }
                }));
            }

            await WithUnitOfWorkAsync(2, () =>
            {
                // Under tenant 2, each repository returns only tenant 2's row.
                Assert.Equal(new[] { "Tenant two" }, repository.GetAll().Select(l => l.Name).ToArray());
                Assert.Equal(new[] { 2 }, Resolve<IRepository<Customer, long>>().GetAll().Select(c => c.TenantId).ToArray());
                Assert.Equal(new[] { "Tenant 2" }, documents.GetAll().Select(d => d.Description).ToArray());
                return Task.CompletedTask;
            });

            var unitOfWorkManager = Resolve<IUnitOfWorkManager>();
            using (var uow = unitOfWorkManager.Begin())
            {
                // Nothing is returned, which shows this unit of work runs as host and tenant rows
                // stay filtered out.
                Assert.Empty(repository.GetAllList());
                // SetTenantId changes the filter's tenant only for the using block; disposing
                // returns to host.
                using (unitOfWorkManager.Current.SetTenantId(1))
                {
                    var level = Assert.Single(repository.GetAllList());
                    Assert.Equal("Tenant one", level.Name);
                    Assert.Equal(1, level.TenantId);
                }

                uow.Complete();
            }
        }
    }
}
