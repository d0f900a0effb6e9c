// Stand-in for Abp.EntityFrameworkCore's repositories (package not served): IRepository<TEntity,
// TKey> over the DbContext of the current unit of work, registered for every entity of a context.
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Castle.MicroKernel.Registration;
using Microsoft.EntityFrameworkCore;

namespace Abp.EntityFrameworkCore
{
    public class EfCoreRepository<TDbContext, TEntity, TPrimaryKey> : AbpRepositoryBase<TEntity, TPrimaryKey>
        where TDbContext : AbpDbContext
        where TEntity : class, IEntity<TPrimaryKey>
    {
        private readonly ICurrentUnitOfWorkProvider _currentUnitOfWorkProvider;

        public EfCoreRepository(ICurrentUnitOfWorkProvider currentUnitOfWorkProvider)
        {
            _currentUnitOfWorkProvider = currentUnitOfWorkProvider;
        }

        public virtual TDbContext Context
        {
            get
            {
                if (_currentUnitOfWorkProvider.Current is not EfCoreUnitOfWork unitOfWork)
                {
                    throw new AbpException("A repository of " + typeof(TEntity).Name + " needs a unit of work.");
                }

                return unitOfWork.GetOrCreateDbContext<TDbContext>();
            }
        }

        public virtual DbSet<TEntity> Table => Context.Set<TEntity>();

        public override IQueryable<TEntity> GetAll() => Table;

        public override Task<IQueryable<TEntity>> GetAllAsync() => Task.FromResult(GetAll());

        public override IQueryable<TEntity> GetAllIncluding(params System.Linq.Expressions.Expression<Func<TEntity, object>>[] propertySelectors)
        {
            IQueryable<TEntity> query = Table;
            foreach (var selector in propertySelectors ?? Array.Empty<System.Linq.Expressions.Expression<Func<TEntity, object>>>())
            {
                query = query.Include(selector);
            }

            return query;
        }

        public override Task<TEntity> FirstOrDefaultAsync(TPrimaryKey id) => GetAll().FirstOrDefaultAsync(CreateEqualityExpressionForId(id));

        public override Task<TEntity> FirstOrDefaultAsync(System.Linq.Expressions.Expression<Func<TEntity, bool>> predicate) => GetAll().FirstOrDefaultAsync(predicate);

        public override Task<System.Collections.Generic.List<TEntity>> GetAllListAsync() => GetAll().ToListAsync();

        public override Task<System.Collections.Generic.List<TEntity>> GetAllListAsync(System.Linq.Expressions.Expression<Func<TEntity, bool>> predicate) => GetAll().Where(predicate).ToListAsync();

        public override Task<int> CountAsync() => GetAll().CountAsync();

        public override Task<int> CountAsync(System.Linq.Expressions.Expression<Func<TEntity, bool>> predicate) => GetAll().CountAsync(predicate);

        public override TEntity Insert(TEntity entity) => Table.Add(entity).Entity;

        public override Task<TEntity> InsertAsync(TEntity entity) => Task.FromResult(Insert(entity));

        public override TPrimaryKey InsertAndGetId(TEntity entity)
        {
            Insert(entity);
            if (entity.IsTransient())
            {
                Context.SaveChanges();
            }

            return entity.Id;
        }

        public override async Task<TPrimaryKey> InsertAndGetIdAsync(TEntity entity)
        {
            await InsertAsync(entity);
            if (entity.IsTransient())
            {
                await Context.SaveChangesAsync();
            }

            return entity.Id;
        }

        public override TEntity Update(TEntity entity)
        {
            var entry = Context.Entry(entity);
            // Only a detached entity is set to Modified here, so an entity that is already tracked
            // keeps its current state; Abp's repository marks every entity given to Update as
            // Modified.
            if (entry.State == EntityState.Detached)
            {
                Table.Attach(entity);
                entry.State = EntityState.Modified;
            }

            return entity;
        }

        public override Task<TEntity> UpdateAsync(TEntity entity) => Task.FromResult(Update(entity));

        public override void Delete(TEntity entity)
        {
            if (Context.Entry(entity).State == EntityState.Detached)
            {
                Table.Attach(entity);
            }

            Table.Remove(entity);
        }

        public override void Delete(TPrimaryKey id)
        {
            var entity = Table.Local.FirstOrDefault(e => EqualityComparer(e.Id, id)) ?? FirstOrDefault(id);
            if (entity != null)
            {
                Delete(entity);
            }
        }

        public override async Task DeleteAsync(TPrimaryKey id)
        {
            var entity = Table.Local.FirstOrDefault(e => EqualityComparer(e.Id, id)) ?? await FirstOrDefaultAsync(id);
            if (entity != null)
            {
                Delete(entity);
            }
        }

        private static bool EqualityComparer(TPrimaryKey left, TPrimaryKey right) =>
            System.Collections.Generic.EqualityComparer<TPrimaryKey>.Default.Equals(left, right);
    }

    public class EfCoreRepository<TDbContext, TEntity> : EfCoreRepository<TDbContext, TEntity, int>, IRepository<TEntity>
        where TDbContext : AbpDbContext
        where TEntity : class, IEntity<int>
    {
        public EfCoreRepository(ICurrentUnitOfWorkProvider currentUnitOfWorkProvider) : base(currentUnitOfWorkProvider)
        {
        }
    }

    public static class EfCoreRepositoryRegistrar
    {
        /// <summary>
        /// Registers IRepository&lt;TEntity&gt; / IRepository&lt;TEntity, TKey&gt; for every DbSet of the context.
        /// </summary>
        public static void RegisterRepositories<TDbContext>(IIocManager iocManager) where TDbContext : AbpDbContext
        {
            var entityTypes = typeof(TDbContext).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>))
                .Select(p => p.PropertyType.GetGenericArguments()[0])
                .Distinct();

            foreach (var entityType in entityTypes)
            {
                var entityInterface = entityType.GetInterfaces()
                    .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEntity<>));
                if (entityInterface == null)
                {
                    continue;
                }

                var primaryKeyType = entityInterface.GetGenericArguments()[0];

                var withKey = typeof(IRepository<,>).MakeGenericType(entityType, primaryKeyType);
                if (iocManager.IsRegistered(withKey))
                {
                    continue;
                }

                var services = primaryKeyType == typeof(int)
                    ? new[] { withKey, typeof(IRepository<>).MakeGenericType(entityType) }
                    : new[] { withKey };
                var implementation = primaryKeyType == typeof(int)
                    ? typeof(EfCoreRepository<,>).MakeGenericType(typeof(TDbContext), entityType)
                    : typeof(EfCoreRepository<,,>).MakeGenericType(typeof(TDbContext), entityType, primaryKeyType);
                iocManager.IocContainer.Register(Component.For(services).ImplementedBy(implementation).LifestyleTransient());
            }
        }
    }
}
