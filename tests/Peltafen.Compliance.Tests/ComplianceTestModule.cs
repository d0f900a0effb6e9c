/*
 * Configures the module the integration tests start. It turns off background job execution and
 * logging. It binds the compliance database context to one open in-memory SQLite connection, and
 * creates the schema once every module has initialized.
 */
using Abp.EntityFrameworkCore;
using Abp.Modules;
using Abp.TestBase;
using Castle.Core.Logging;
using Castle.Facilities.Logging;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.EntityFrameworkCore;

namespace Peltafen.Compliance.Tests
{
    /// <summary>
    /// The data module on one in-memory SQLite connection per test, with the background workers off.
    /// </summary>
    [DependsOn(typeof(ComplianceEntityFrameworkCoreModule), typeof(AbpTestBaseModule))]
    public class ComplianceTestModule : AbpModule
    {
        public override void PreInitialize()
        {
            Configuration.BackgroundJobs.IsJobExecutionEnabled = false;
            IocManager.IocContainer.AddFacility<LoggingFacility>(facility => facility.LogUsing<NullLogFactory>());
            Configuration.DefaultNameOrConnectionString = "Data Source=:memory:";

            // An in-memory SQLite database exists only while its connection is open. So one
            // connection is opened here, shared by every context and registered as an instance
            // that tests can resolve for raw SQL.
            var connection = new SqliteConnection("Data Source=:memory:");
            connection.Open();
            IocManager.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<SqliteConnection>().Instance(connection));
            Configuration.Modules.AbpEfCore().AddDbContext<ComplianceDbContext>((options, _) => options.UseSqlite(connection));
        }

        public override void PostInitialize()
        {
            var context = IocManager.Resolve<IAbpEfCoreConfiguration>().CreateDbContext(typeof(ComplianceDbContext), null);
            // EnsureCreated builds the tables straight from the model, without migrations, before
            // any test runs.
            context.Database.EnsureCreated();
        }
    }
}
