// Stand-in for Abp.EntityFrameworkCore's AbpDbContext (package not served): soft-delete and tenant
// filters driven by the current unit of work, audit fields, soft delete on remove, and the entity
// created/updated/deleted events through Abp's IEntityChangeEventHelper.
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Abp.Domain.Uow;
using Abp.Events.Bus.Entities;
using Abp.Runtime.Session;
using Abp.Timing;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;

namespace Abp.EntityFrameworkCore
{
    public abstract class AbpDbContext : DbContext
    {
        public IAbpSession AbpSession { get; set; } = NullAbpSession.Instance;

        public IEntityChangeEventHelper EntityChangeEventHelper { get; set; } = NullEntityChangeEventHelper.Instance;

        public ICurrentUnitOfWorkProvider CurrentUnitOfWorkProvider { get; set; }

        protected virtual int? CurrentTenantId => CurrentUnitOfWorkProvider?.Current != null
            ? CurrentUnitOfWorkProvider.Current.GetTenantId()
            : AbpSession.TenantId;

        protected virtual bool IsSoftDeleteFilterEnabled => IsFilterEnabled(AbpDataFilters.SoftDelete);

        protected virtual bool IsMayHaveTenantFilterEnabled => IsFilterEnabled(AbpDataFilters.MayHaveTenant);

        protected virtual bool IsMustHaveTenantFilterEnabled => CurrentTenantId != null && IsFilterEnabled(AbpDataFilters.MustHaveTenant);

        private static readonly MethodInfo ConfigureFiltersMethod =
            typeof(AbpDbContext).GetMethod(nameof(ConfigureFilters), BindingFlags.Instance | BindingFlags.NonPublic);

        protected AbpDbContext(DbContextOptions options) : base(options)
        {
        }

        private bool IsFilterEnabled(string filterName)
        {
            // With no current unit of work this returns true, so the soft-delete and tenant
            // filters apply; Abp's AbpDbContext instead treats a missing unit of work as the
            // filter being disabled.
            return CurrentUnitOfWorkProvider?.Current?.IsFilterEnabled(filterName) ?? true;
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            foreach (var entityType in modelBuilder.Model.GetEntityTypes().ToList())
            {
                if (entityType.BaseType == null && entityType.ClrType != null)
                {
                    ConfigureFiltersMethod.MakeGenericMethod(entityType.ClrType).Invoke(this, new object[] { modelBuilder });
                }
            }
        }

        protected void ConfigureFilters<TEntity>(ModelBuilder modelBuilder) where TEntity : class
        {
            Expression<Func<TEntity, bool>> filter = null;

            if (typeof(ISoftDelete).IsAssignableFrom(typeof(TEntity)))
            {
                filter = e => !IsSoftDeleteFilterEnabled || !((ISoftDelete)e).IsDeleted;
            }

            if (typeof(IMayHaveTenant).IsAssignableFrom(typeof(TEntity)))
            {
                Expression<Func<TEntity, bool>> tenantFilter = e => !IsMayHaveTenantFilterEnabled || ((IMayHaveTenant)e).TenantId == CurrentTenantId;
                filter = filter == null ? tenantFilter : Combine(filter, tenantFilter);
            }

            if (typeof(IMustHaveTenant).IsAssignableFrom(typeof(TEntity)))
            {
                Expression<Func<TEntity, bool>> tenantFilter = e => !IsMustHaveTenantFilterEnabled || ((IMustHaveTenant)e).TenantId == CurrentTenantId;
                filter = filter == null ? tenantFilter : Combine(filter, tenantFilter);
            }

            if (filter != null)
            {
                modelBuilder.Entity<TEntity>().HasQueryFilter(filter);
            }
        }

        private static Expression<Func<T, bool>> Combine<T>(Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        {
            var parameter = left.Parameters[0];
            var body = new ParameterReplacer(right.Parameters[0], parameter).Visit(right.Body);
            return Expression.Lambda<Func<T, bool>>(Expression.AndAlso(left.Body, body), parameter);
        }

        private class ParameterReplacer : ExpressionVisitor
        {
            private readonly ParameterExpression _from;
            private readonly ParameterExpression _to;

            public ParameterReplacer(ParameterExpression from, ParameterExpression to)
            {
                _from = from;
                _to = to;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                return node == _from ? _to : base.VisitParameter(node);
            }
        }

        public override int SaveChanges()
        {
            var report = ApplyAbpConcepts();
            // Unlike Abp's AbpDbContext, this stub does not wrap a DbUpdateConcurrencyException
            // from the save in an AbpDbConcurrencyException.
            var result = base.SaveChanges();
            EntityChangeEventHelper.TriggerEvents(report);
            return result;
        }

        public override async Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
        {
            var report = ApplyAbpConcepts();
            var result = await base.SaveChangesAsync(cancellationToken);
            await EntityChangeEventHelper.TriggerEventsAsync(report);
            return result;
        }

        protected virtual EntityChangeReport ApplyAbpConcepts()
        {
            var report = new EntityChangeReport();
            var userId = AbpSession.UserId;

            foreach (var entry in ChangeTracker.Entries().ToList())
            {
                switch (entry.State)
                {
                    case EntityState.Added:
                        SetCreationFields(entry, userId);
                        report.ChangedEntities.Add(new EntityChangeEntry(entry.Entity, EntityChangeType.Created));
                        break;
                    case EntityState.Modified:
                        SetModificationFields(entry.Entity, userId);
                        var deleted = entry.Entity is ISoftDelete softDelete && softDelete.IsDeleted &&
                                      entry.Property(nameof(ISoftDelete.IsDeleted)).IsModified;
                        if (deleted)
                        {
                            SetDeletionFields(entry.Entity, userId);
                        }
                        report.ChangedEntities.Add(new EntityChangeEntry(entry.Entity, deleted ? EntityChangeType.Deleted : EntityChangeType.Updated));
                        break;
                    case EntityState.Deleted:
                        if (entry.Entity is ISoftDelete removed)
                        {
                            entry.State = EntityState.Modified;
                            removed.IsDeleted = true;
                            SetDeletionFields(entry.Entity, userId);
                        }
                        report.ChangedEntities.Add(new EntityChangeEntry(entry.Entity, EntityChangeType.Deleted));
                        break;
                }
            }

            return report;
        }

        private void SetCreationFields(EntityEntry entry, long? userId)
        {
            if (entry.Entity is IHasCreationTime hasCreationTime && hasCreationTime.CreationTime == default)
            {
                hasCreationTime.CreationTime = Clock.Now;
            }

            if (entry.Entity is ICreationAudited creationAudited && creationAudited.CreatorUserId == null)
            {
                creationAudited.CreatorUserId = userId;
            }

            // When no tenant id is current, a zero TenantId is left as it is here, whereas Abp's
            // AbpDbContext throws an AbpException in that case.
            if (entry.Entity is IMustHaveTenant mustHaveTenant && mustHaveTenant.TenantId == 0 && CurrentTenantId.HasValue)
            {
                mustHaveTenant.TenantId = CurrentTenantId.Value;
            }

            if (entry.Entity is IMayHaveTenant mayHaveTenant && mayHaveTenant.TenantId == null)
            {
                mayHaveTenant.TenantId = CurrentTenantId;
            }
        }

        private static void SetModificationFields(object entity, long? userId)
        {
            if (entity is IHasModificationTime hasModificationTime)
            {
                hasModificationTime.LastModificationTime = Clock.Now;
            }

            if (entity is IModificationAudited modificationAudited)
            {
                modificationAudited.LastModifierUserId = userId;
            }
        }

        private static void SetDeletionFields(object entity, long? userId)
        {
            if (entity is IHasDeletionTime hasDeletionTime && hasDeletionTime.DeletionTime == null)
            {
                hasDeletionTime.DeletionTime = Clock.Now;
            }

            if (entity is IDeletionAudited deletionAudited && deletionAudited.DeleterUserId == null)
            {
                deletionAudited.DeleterUserId = userId;
            }
        }
    }
}
