// Stand-in for Abp.EntityFrameworkCore's unit of work (package not served): one DbContext per
// context type and unit of work, a database transaction for a transactional unit of work (a unit
// of work on a connection that already carries one joins it), saved and committed on complete.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.Events.Bus.Entities;
using Abp.Runtime.Session;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

namespace Abp.EntityFrameworkCore
{
    public class EfCoreUnitOfWork : UnitOfWorkBase, ITransientDependency
    {
        private static readonly ConditionalWeakTable<DbConnection, DbTransaction> OpenTransactions = new();

        private readonly IIocResolver _iocResolver;
        private readonly IAbpEfCoreConfiguration _configuration;
        private readonly Dictionary<Type, AbpDbContext> _dbContexts = new();
        private readonly List<(IDbContextTransaction Transaction, DbConnection Connection)> _ownTransactions = new();

        public EfCoreUnitOfWork(
            IIocResolver iocResolver,
            IAbpEfCoreConfiguration configuration,
            IConnectionStringResolver connectionStringResolver,
            IUnitOfWorkDefaultOptions defaultOptions,
            IUnitOfWorkFilterExecuter filterExecuter)
            : base(connectionStringResolver, defaultOptions, filterExecuter)
        {
            _iocResolver = iocResolver;
            _configuration = configuration;
        }

        public virtual TDbContext GetOrCreateDbContext<TDbContext>() where TDbContext : AbpDbContext
        {
            if (_dbContexts.TryGetValue(typeof(TDbContext), out var existing))
            {
                return (TDbContext)existing;
            }

            // The resolve arguments carry no DbContext type or tenancy side, and contexts are
            // cached by type alone; Abp's unit of work passes the context type to the resolver and
            // caches by type plus connection string.
            var connectionString = ResolveConnectionString(new ConnectionStringResolveArgs());
            var dbContext = (TDbContext)_configuration.CreateDbContext(typeof(TDbContext), connectionString);
            dbContext.AbpSession = AbpSession ?? NullAbpSession.Instance;
            dbContext.CurrentUnitOfWorkProvider = _iocResolver.Resolve<ICurrentUnitOfWorkProvider>();
            dbContext.EntityChangeEventHelper = _iocResolver.Resolve<IEntityChangeEventHelper>();

            if (Options.IsTransactional == true)
            {
                var connection = dbContext.Database.GetDbConnection();
                if (OpenTransactions.TryGetValue(connection, out var outer))
                {
                    dbContext.Database.UseTransaction(outer);
                }
                else
                {
                    var transaction = dbContext.Database.BeginTransaction();
                    OpenTransactions.AddOrUpdate(connection, transaction.GetDbTransaction());
                    _ownTransactions.Add((transaction, connection));
                }
            }

            _dbContexts[typeof(TDbContext)] = dbContext;
            return dbContext;
        }

        protected override void BeginUow()
        {
        }

        public override void SaveChanges()
        {
            foreach (var dbContext in _dbContexts.Values)
            {
                dbContext.SaveChanges();
            }
        }

        public override async Task SaveChangesAsync()
        {
            foreach (var dbContext in _dbContexts.Values)
            {
                await dbContext.SaveChangesAsync();
            }
        }

        protected override void CompleteUow()
        {
            SaveChanges();
            foreach (var own in _ownTransactions)
            {
                own.Transaction.Commit();
                OpenTransactions.Remove(own.Connection);
            }
        }

        protected override async Task CompleteUowAsync()
        {
            await SaveChangesAsync();
            foreach (var own in _ownTransactions)
            {
                await own.Transaction.CommitAsync();
                OpenTransactions.Remove(own.Connection);
            }
        }

        protected override void DisposeUow()
        {
            foreach (var own in _ownTransactions)
            {
                OpenTransactions.Remove(own.Connection);
                own.Transaction.Dispose();
            }

            foreach (var dbContext in _dbContexts.Values)
            {
                dbContext.Dispose();
            }

            _ownTransactions.Clear();
            _dbContexts.Clear();
        }
    }
}
