// Stand-in for Abp.EntityFrameworkCore (not served): DbContext base that applies ABP audit/soft-delete concepts and raises entity events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Abp.Domain.Uow;
using Abp.EntityFrameworkCore.SqlServerStandIn;
using Abp.Events.Bus.Entities;
using Abp.Runtime.Session;
using Abp.Timing;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;

namespace Abp.EntityFrameworkCore
{
    public abstract class AbpDbContext : DbContext
    {
        /// <summary>Only stored (the project has no tenants).</summary>
        public bool SuppressAutoSetTenantId { get; set; }

        /// <summary>Set by whoever creates the context (the unit of work); NullAbpSession when none.</summary>
        public IAbpSession AbpSession { get; set; } = NullAbpSession.Instance;

        /// <summary>Raises ABP's entity events after a save; set by the unit of work.</summary>
        public IEntityChangeEventHelper EntityChangeEventHelper { get; set; } = NullEntityChangeEventHelper.Instance;

        /// <summary>The unit of work the context belongs to (its items list what HardDelete removes for real); set by the unit of work.</summary>
        public IActiveUnitOfWork UnitOfWork { get; set; }

        protected AbpDbContext(DbContextOptions options) : base(options) { }

        /// <summary>Adds the conventions that stand in for ABP's filters and SQL Server's comparisons (see SqliteModelConventions).</summary>
        protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
        {
            base.ConfigureConventions(configurationBuilder);
            configurationBuilder.Conventions.Add(_ => new SqliteModelConventions());
        }

        public override int SaveChanges(bool acceptAllChangesOnSuccess)
        {
            var report = ApplyAbpConcepts();
            var result = base.SaveChanges(acceptAllChangesOnSuccess);
            EntityChangeEventHelper.TriggerEvents(report);
            return result;
        }

        public override async Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default)
        {
            var report = ApplyAbpConcepts();
            var result = await base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
            await EntityChangeEventHelper.TriggerEventsAsync(report);
            return result;
        }

        /// <summary>Fills audit fields, turns deletes of ISoftDelete entities into updates, and lists the changes for the events.</summary>
        protected virtual EntityChangeReport ApplyAbpConcepts()
        {
            var report = new EntityChangeReport();
            var userId = AbpSession?.UserId;
            ChangeTracker.DetectChanges();
            foreach (var entry in ChangeTracker.Entries().ToList())
            {
                switch (entry.State)
                {
                    case EntityState.Added:
                        ApplyAbpConceptsForAddedEntity(entry, userId);
                        report.ChangedEntities.Add(new EntityChangeEntry(entry.Entity, EntityChangeType.Created));
                        break;
                    case EntityState.Modified:
                        ApplyAbpConceptsForModifiedEntity(entry, userId);
                        var softDeleted = entry.Entity is ISoftDelete sd && sd.IsDeleted && entry.Property(nameof(ISoftDelete.IsDeleted)).IsModified;
                        report.ChangedEntities.Add(new EntityChangeEntry(entry.Entity, softDeleted ? EntityChangeType.Deleted : EntityChangeType.Updated));
                        break;
                    case EntityState.Deleted:
                        ApplyAbpConceptsForDeletedEntity(entry, userId);
                        report.ChangedEntities.Add(new EntityChangeEntry(entry.Entity, EntityChangeType.Deleted));
                        break;
                }
            }
            return report;
        }

        protected virtual void ApplyAbpConceptsForAddedEntity(EntityEntry entry, long? userId)
        {
            if (entry.Entity is IEntity<Guid> withGuid && withGuid.Id == Guid.Empty)
                withGuid.Id = Guid.NewGuid();
            if (entry.Entity is IHasCreationTime hasCreationTime && hasCreationTime.CreationTime == default)
                hasCreationTime.CreationTime = Clock.Now;
            if (entry.Entity is ICreationAudited creationAudited && creationAudited.CreatorUserId == null && userId.HasValue)
                creationAudited.CreatorUserId = userId;
        }

        protected virtual void ApplyAbpConceptsForModifiedEntity(EntityEntry entry, long? userId)
        {
            if (entry.Entity is IHasModificationTime hasModificationTime)
                hasModificationTime.LastModificationTime = Clock.Now;
            if (entry.Entity is IModificationAudited modificationAudited)
                modificationAudited.LastModifierUserId = userId;
            if (entry.Entity is ISoftDelete softDelete && softDelete.IsDeleted && entry.Property(nameof(ISoftDelete.IsDeleted)).IsModified)
                SetDeletionAudit(entry.Entity, userId);
        }

        /// <summary>ISoftDelete entities are not removed, unless HardDelete listed them: the delete becomes an update of IsDeleted/DeletionTime/DeleterUserId.</summary>
        protected virtual void ApplyAbpConceptsForDeletedEntity(EntityEntry entry, long? userId)
        {
            if (!(entry.Entity is ISoftDelete softDelete) || IsHardDeleteEntity(entry)) return;
            entry.State = EntityState.Unchanged;
            softDelete.IsDeleted = true;
            entry.Property(nameof(ISoftDelete.IsDeleted)).IsModified = true;
            SetDeletionAudit(entry.Entity, userId);
            if (entry.Entity is IHasDeletionTime) entry.Property(nameof(IHasDeletionTime.DeletionTime)).IsModified = true;
            if (entry.Entity is IDeletionAudited) entry.Property(nameof(IDeletionAudited.DeleterUserId)).IsModified = true;
        }

        /// <summary>True when ABP's HardDelete put the entity's key into the unit of work's items (under "HardDelete", ABP's internal UnitOfWorkExtensionDataTypes.HardDelete).</summary>
        protected virtual bool IsHardDeleteEntity(EntityEntry entry)
        {
            return UnitOfWork?.Items != null && UnitOfWork.Items.TryGetValue("HardDelete", out var keys)
                && keys is HashSet<string> set && set.Contains(EntityHelper.GetHardDeleteKey(entry.Entity, UnitOfWork.GetTenantId()));
        }

        private static void SetDeletionAudit(object entity, long? userId)
        {
            if (entity is IHasDeletionTime hasDeletionTime && hasDeletionTime.DeletionTime == null)
                hasDeletionTime.DeletionTime = Clock.Now;
            if (entity is IDeletionAudited deletionAudited && deletionAudited.DeleterUserId == null)
                deletionAudited.DeleterUserId = userId;
        }
    }
}
