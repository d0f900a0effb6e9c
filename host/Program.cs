/*
 * Starts the ABP module graph with console logging at Info level, makes sure the database schema
 * exists and switches it to write-ahead logging, then blocks the main thread until Ctrl+C. When
 * Main returns, disposing the bootstrapper shuts the modules down.
 */
using System;
using System.Threading;
using Abp;
using Abp.EntityFrameworkCore;
using Abp.Domain.Uow;
using Castle.Core.Logging;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.EntityFrameworkCore;

namespace Peltafen.Compliance.Host
{
    /// <summary>
    /// Boots the data module, creates the database if missing and lets the background workers run
    /// until Ctrl+C.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            using var bootstrapper = AbpBootstrapper.Create<ComplianceEntityFrameworkCoreModule>();
            // Registered before Initialize so that components built during initialization receive
            // console loggers.
            bootstrapper.IocManager.IocContainer.AddFacility<Castle.Facilities.Logging.LoggingFacility>(
                facility => facility.LogUsing(new ConsoleFactory(LoggerLevel.Info)));
            bootstrapper.Initialize();

            var connectionString = bootstrapper.IocManager.Resolve<IConnectionStringResolver>().GetNameOrConnectionString(new ConnectionStringResolveArgs());
            using (var context = bootstrapper.IocManager.Resolve<IAbpEfCoreConfiguration>().CreateDbContext(typeof(ComplianceDbContext), connectionString))
            {
                // EnsureCreated builds the schema from the model only when no tables exist yet,
                // and it never applies migrations.
                context.Database.EnsureCreated();
                context.Database.ExecuteSqlRaw("PRAGMA journal_mode=WAL;");
            }

            var logger = bootstrapper.IocManager.Resolve<ILoggerFactory>().Create(typeof(Program));
            logger.Info("Peltafen.Compliance started (" + connectionString + "); press Ctrl+C to stop.");

            using var stopped = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) =>
            {
                // Cancelling the default termination lets Main log its stop message and dispose
                // normally.
                e.Cancel = true;
                stopped.Set();
            };
            stopped.Wait();
            logger.Info("Peltafen.Compliance stopped.");
        }
    }
}
