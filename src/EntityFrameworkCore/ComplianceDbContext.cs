using System;
using System.Linq;
using Abp.Application.Editions;
using Abp.Authorization;
using Abp.Authorization.Roles;
using Abp.Authorization.Users;
using Abp.BackgroundJobs;
using Abp.Configuration;
using Abp.EntityFrameworkCore;
using Abp.Notifications;
using Abp.Organizations;
using Abp.Webhooks;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Alerts.Operational;
using Peltafen.Compliance.Alerts.Parametrization;
using Peltafen.Compliance.Authorization.Delegation;
using Peltafen.Compliance.Authorization.Roles;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Chat;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Data.Capture;
using Peltafen.Compliance.Data.DynamicForms;
using Peltafen.Compliance.Data.Export;
using Peltafen.Compliance.Documents;
using Peltafen.Compliance.Editions;
using Peltafen.Compliance.Friendships;
using Peltafen.Compliance.Grids;
using Peltafen.Compliance.Internals;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.MultiTenancy.Payments;
using Peltafen.Compliance.OrganizationUnitEx;
using Peltafen.Compliance.Parameterization;
using Peltafen.Compliance.Parameterization.Geo;
using Peltafen.Compliance.People;
using Peltafen.Compliance.People.Customers;
using Peltafen.Compliance.People.DueDilligence;
using Peltafen.Compliance.People.Structures;
using Peltafen.Compliance.People.Suppliers;
using Peltafen.Compliance.RiskMatrix.Operational;
using Peltafen.Compliance.RiskMatrix.Parametrization;
using Peltafen.Compliance.Storage;
using Peltafen.Compliance.Workflows;

namespace Peltafen.Compliance.EntityFrameworkCore
{
    /// <summary>
    /// Every entity of the module: the users, roles, tenants and editions with the tables Abp keeps
    /// for them, and the compliance data model.
    /// </summary>
    public class ComplianceDbContext : AbpDbContext
    {
        #region Users, roles, tenants and editions

        public virtual DbSet<User> Users { get; set; }

        public virtual DbSet<Role> Roles { get; set; }

        public virtual DbSet<UserRole> UserRoles { get; set; }

        public virtual DbSet<Tenant> Tenants { get; set; }

        public virtual DbSet<Edition> Editions { get; set; }

        public virtual DbSet<SubscribableEdition> SubscribableEditions { get; set; }

        public virtual DbSet<OrganizationUnit> OrganizationUnits { get; set; }

        public virtual DbSet<UserOrganizationUnit> UserOrganizationUnits { get; set; }

        public virtual DbSet<PermissionSetting> Permissions { get; set; }

        public virtual DbSet<RolePermissionSetting> RolePermissions { get; set; }

        public virtual DbSet<UserPermissionSetting> UserPermissions { get; set; }

        public virtual DbSet<Setting> Settings { get; set; }

        public virtual DbSet<NotificationInfo> Notifications { get; set; }

        public virtual DbSet<UserNotificationInfo> UserNotifications { get; set; }

        public virtual DbSet<TenantNotificationInfo> TenantNotifications { get; set; }

        public virtual DbSet<NotificationSubscriptionInfo> NotificationSubscriptions { get; set; }

        public virtual DbSet<BackgroundJobInfo> BackgroundJobs { get; set; }

        public virtual DbSet<WebhookEvent> WebhookEvents { get; set; }

        public virtual DbSet<WebhookSubscriptionInfo> WebhookSubscriptions { get; set; }

        public virtual DbSet<WebhookSendAttempt> WebhookSendAttempts { get; set; }

        public virtual DbSet<UserDelegation> UserDelegations { get; set; }

        public virtual DbSet<Friendship> Friendships { get; set; }

        public virtual DbSet<ChatMessage> ChatMessages { get; set; }

        public virtual DbSet<BinaryObject> BinaryObjects { get; set; }

        public virtual DbSet<SubscriptionPaymentExtensionData> SubscriptionPaymentExtensionDatas { get; set; }

        public virtual DbSet<GridConfig> GridConfigs { get; set; }

        public virtual DbSet<GridConfigUpdate> GridConfigUpdates { get; set; }

        #endregion

        #region Documents

        public virtual DbSet<Document> Documents { get; set; }

        public virtual DbSet<DocumentDefinition> DocumentDefinitions { get; set; }

        public virtual DbSet<DocumentType> DocumentTypes { get; set; }

        public virtual DbSet<DocumentCharacteristic> DocumentCharacteristics { get; set; }

        public virtual DbSet<UserDocumentType> UserDocumentTypes { get; set; }

        public virtual DbSet<DocumentDistributionLevel> DocumentDistributionLevels { get; set; }

        public virtual DbSet<DocumentDistributionOu> DocumentDistributionOus { get; set; }

        public virtual DbSet<DocumentTestQuestionDefinition> DocumentTestQuestionDefinitions { get; set; }

        public virtual DbSet<DocumentTestAnswerDefinition> DocumentTestAnswerDefinitions { get; set; }

        public virtual DbSet<UserTest> UserTests { get; set; }

        public virtual DbSet<UserTestAnswerSelected> UserTestAnswersSelected { get; set; }

        #endregion

        #region Alerts

        public virtual DbSet<Alert> Alerts { get; set; }

        public virtual DbSet<AlertAttachment> AlertAttachments { get; set; }

        public virtual DbSet<AlertClobData> AlertClobData { get; set; }

        public virtual DbSet<AlertOriginOperation> AlertOriginOperations { get; set; }

        public virtual DbSet<AlertSystemLog> AlertSystemLogs { get; set; }

        public virtual DbSet<RuleConfiguration> RuleConfigurations { get; set; }

        public virtual DbSet<RuleScheduleConfiguration> RuleScheduleConfigurations { get; set; }

        #endregion

        #region Commons, data, internals

        public virtual DbSet<Descriptive> Descriptives { get; set; }

        public virtual DbSet<Empresa> Empresas { get; set; }

        public virtual DbSet<Numerator> Numerators { get; set; }

        public virtual DbSet<Pais> Paises { get; set; }

        public virtual DbSet<Provincia> Provincias { get; set; }

        public virtual DbSet<Sucursal> Sucursales { get; set; }

        public virtual DbSet<ImportConfiguration> ImportConfigurations { get; set; }

        public virtual DbSet<ImportConfigurationApi> ImportConfigurationApis { get; set; }

        public virtual DbSet<ImportProcessPosition> ImportProcessPositions { get; set; }

        public virtual DbSet<RepositoryColumnOptionsMappings> RepositoryColumnOptionsMappings { get; set; }

        public virtual DbSet<DynamicFormConfig> DynamicFormConfigs { get; set; }

        public virtual DbSet<ExportConfiguration> ExportConfigurations { get; set; }

        public virtual DbSet<Flag> Flags { get; set; }

        #endregion

        #region Organization units, parameterization

        public virtual DbSet<Level> Levels { get; set; }

        public virtual DbSet<OrganizationUnitDetails> OrganizationUnitDetails { get; set; }

        public virtual DbSet<OrganizationUnitUserPosition> OrganizationUnitUserPositions { get; set; }

        public virtual DbSet<UserPosition> UserPositions { get; set; }

        public virtual DbSet<Currency> Currencies { get; set; }

        public virtual DbSet<IvaCondition> IvaConditions { get; set; }

        public virtual DbSet<RegulationParameter> RegulationParameters { get; set; }

        public virtual DbSet<RegulationType> RegulationTypes { get; set; }

        public virtual DbSet<Country> Countries { get; set; }

        public virtual DbSet<State> States { get; set; }

        public virtual DbSet<City> Cities { get; set; }

        #endregion

        #region People

        public virtual DbSet<Person> Persons { get; set; }

        public virtual DbSet<Domicilio> Domicilios { get; set; }

        public virtual DbSet<IdentificationType> IdentificationTypes { get; set; }

        public virtual DbSet<PersonActividad> PersonActividades { get; set; }

        public virtual DbSet<Customer> Customers { get; set; }

        public virtual DbSet<CustomerDocument> CustomerDocuments { get; set; }

        public virtual DbSet<CustomerKyc> CustomerKycs { get; set; }

        public virtual DbSet<Supplier> Suppliers { get; set; }

        public virtual DbSet<SupplierBankAccount> SupplierBankAccounts { get; set; }

        public virtual DbSet<SupplierDocument> SupplierDocuments { get; set; }

        public virtual DbSet<SupplierDueDilligenceProcess> SupplierDueDilligenceProcesses { get; set; }

        public virtual DbSet<DueDilligenceProcess> DueDilligenceProcesses { get; set; }

        public virtual DbSet<DueDilligenceProcessStep> DueDilligenceProcessSteps { get; set; }

        public virtual DbSet<CorporateStructure> CorporateStructures { get; set; }

        #endregion

        #region Risk matrix

        public virtual DbSet<MatrixConfiguration> MatrixConfigurations { get; set; }

        public virtual DbSet<RiskAssessmentBatchConfig> RiskAssessmentBatchConfigs { get; set; }

        public virtual DbSet<RiskAssessment> RiskAssessments { get; set; }

        public virtual DbSet<RiskAssessmentConcept> RiskAssessmentConcepts { get; set; }

        public virtual DbSet<RiskAssessmentBatchHistory> RiskAssessmentBatchHistories { get; set; }

        public virtual DbSet<UserRequestHistory> UserRequestHistories { get; set; }

        #endregion

        #region Workflows

        public virtual DbSet<WorkflowDefinition> WorkflowDefinitions { get; set; }

        public virtual DbSet<WorkflowDefinitionOU> WorkflowDefinitionOUs { get; set; }

        public virtual DbSet<WorkflowInstance> WorkflowInstances { get; set; }

        public virtual DbSet<Step> Steps { get; set; }

        public virtual DbSet<Choice> Choices { get; set; }

        public virtual DbSet<ChoiceTarget> ChoiceTargets { get; set; }

        public virtual DbSet<Job> Jobs { get; set; }

        public virtual DbSet<Discussion> Discussions { get; set; }

        #endregion

        public ComplianceDbContext(DbContextOptions<ComplianceDbContext> options)
            : base(options)
        {
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            // One row of long texts per alert.
            modelBuilder.Entity<AlertClobData>().HasKey(c => c.AlertId);

            // A person has at most one customer and one supplier role.
            modelBuilder.Entity<Person>()
                .HasOne(p => p.Customer)
                .WithOne(c => c.Person)
                .HasForeignKey<Customer>(c => c.PersonId);

            modelBuilder.Entity<Person>()
                .HasOne(p => p.Supplier)
                .WithOne(s => s.Person)
                .HasForeignKey<Supplier>(s => s.PersonId);

            // The assessment a customer or a supplier points at (not the assessment's own
            // CustomerId/SupplierId).
            modelBuilder.Entity<Customer>()
                .HasOne(c => c.RiskAssessment)
                .WithMany()
                .HasForeignKey(c => c.RiskAssessmentId);

            modelBuilder.Entity<Supplier>()
                .HasOne(s => s.RiskAssessment)
                .WithMany()
                .HasForeignKey(s => s.RiskAssessmentId);

            // The previous and next links of the assessment chain are two separate references.
            modelBuilder.Entity<RiskAssessment>()
                .HasOne(a => a.PrevAssessment)
                .WithMany()
                .HasForeignKey(a => a.PrevAssessmentId);

            modelBuilder.Entity<RiskAssessment>()
                .HasOne(a => a.NextAssessment)
                .WithMany()
                .HasForeignKey(a => a.NextAssessmentId);

            // An enum given an nvarchar column is stored by member name.
            foreach (var entityType in modelBuilder.Model.GetEntityTypes().Where(e => !e.IsOwned()).ToList())
            {
                foreach (var property in entityType.GetDeclaredProperties())
                {
                    var clrType = Nullable.GetUnderlyingType(property.ClrType) ?? property.ClrType;
                    var columnType = property.GetColumnType();

                    if (clrType.IsEnum && columnType != null && columnType.StartsWith("nvarchar", StringComparison.OrdinalIgnoreCase))
                    {
                        modelBuilder.Entity(entityType.ClrType).Property(property.Name).HasConversion<string>();
                    }
                }
            }
        }
    }
}
