// Stand-in for Abp.EntityFrameworkCore (not served): EF repository on the current unit of work's DbContext.
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.EntityFrameworkCore.Uow;
using Microsoft.EntityFrameworkCore;

namespace Abp.EntityFrameworkCore.Repositories
{
    /// <summary>
    /// ABP's class is built with an IDbContextProvider&lt;TDbContext&gt;; this one has no
    /// constructor and takes its context straight from UnitOfWorkManager.Current.
    /// </summary>
    public class EfCoreRepositoryBase<TDbContext, TEntity, TPrimaryKey> : AbpRepositoryBase<TEntity, TPrimaryKey>, IRepositoryWithDbContext, ISupportsExplicitLoading<TEntity, TPrimaryKey>
        where TDbContext : DbContext
        where TEntity : class, IEntity<TPrimaryKey>
    {
        /// <summary>The context of this type in the current unit of work.</summary>
        public virtual TDbContext Context => UnitOfWorkManager.Current.GetDbContext<TDbContext>();

        DbContext IRepositoryWithDbContext.GetDbContext() => Context;

        public virtual DbSet<TEntity> Table => Context.Set<TEntity>();

        public override IQueryable<TEntity> GetAll() => Table;

        public override Task<IQueryable<TEntity>> GetAllAsync() => Task.FromResult(GetAll());

        public override IQueryable<TEntity> GetAllIncluding(params Expression<Func<TEntity, object>>[] propertySelectors)
        {
            IQueryable<TEntity> query = Table;
            foreach (var selector in propertySelectors ?? new Expression<Func<TEntity, object>>[0])
                query = query.Include(selector);
            return query;
        }

        public override TEntity Insert(TEntity entity) => Table.Add(entity).Entity;

        /// <summary>Loads a navigation of a tracked entity (ABP's EnsureCollectionLoaded / EnsurePropertyLoaded).</summary>
        public Task EnsureCollectionLoadedAsync<TProperty>(TEntity entity, Expression<Func<TEntity, System.Collections.Generic.IEnumerable<TProperty>>> collectionExpression, System.Threading.CancellationToken cancellationToken) where TProperty : class
            => Context.Entry(entity).Collection(collectionExpression).LoadAsync(cancellationToken);

        public void EnsureCollectionLoaded<TProperty>(TEntity entity, Expression<Func<TEntity, System.Collections.Generic.IEnumerable<TProperty>>> collectionExpression, System.Threading.CancellationToken cancellationToken) where TProperty : class
            => Context.Entry(entity).Collection(collectionExpression).Load();

        public Task EnsurePropertyLoadedAsync<TProperty>(TEntity entity, Expression<Func<TEntity, TProperty>> propertyExpression, System.Threading.CancellationToken cancellationToken) where TProperty : class
            => Context.Entry(entity).Reference(propertyExpression).LoadAsync(cancellationToken);

        public void EnsurePropertyLoaded<TProperty>(TEntity entity, Expression<Func<TEntity, TProperty>> propertyExpression, System.Threading.CancellationToken cancellationToken) where TProperty : class
            => Context.Entry(entity).Reference(propertyExpression).Load();

        /// <summary>Saves first when the key is made by the database (int keys), so the id is known.</summary>
        public override TPrimaryKey InsertAndGetId(TEntity entity)
        {
            entity = Insert(entity);
            if (entity.IsTransient()) Context.SaveChanges();
            return entity.Id;
        }

        public override async Task<TPrimaryKey> InsertAndGetIdAsync(TEntity entity)
        {
            entity = await InsertAsync(entity);
            if (entity.IsTransient()) await Context.SaveChangesAsync();
            return entity.Id;
        }

        public override TPrimaryKey InsertOrUpdateAndGetId(TEntity entity)
        {
            entity = InsertOrUpdate(entity);
            if (entity.IsTransient()) Context.SaveChanges();
            return entity.Id;
        }

        public override async Task<TPrimaryKey> InsertOrUpdateAndGetIdAsync(TEntity entity)
        {
            entity = await InsertOrUpdateAsync(entity);
            if (entity.IsTransient()) await Context.SaveChangesAsync();
            return entity.Id;
        }

        public override TEntity Update(TEntity entity)
        {
            AttachIfNot(entity);
            Context.Entry(entity).State = EntityState.Modified;
            return entity;
        }

        public override void Delete(TEntity entity)
        {
            AttachIfNot(entity);
            Table.Remove(entity); // soft delete is applied by AbpDbContext on save
        }

        public override void Delete(TPrimaryKey id)
        {
            var entity = Table.Local.FirstOrDefault(e => EqualityComparer(e.Id, id)) ?? FirstOrDefault(id);
            if (entity != null) Delete(entity);
        }

        protected virtual void AttachIfNot(TEntity entity)
        {
            if (Context.Entry(entity).State == EntityState.Detached) Table.Attach(entity);
        }

        private static bool EqualityComparer(TPrimaryKey a, TPrimaryKey b) => System.Collections.Generic.EqualityComparer<TPrimaryKey>.Default.Equals(a, b);
    }

    /// <summary>int-key shortcut, as in ABP.</summary>
    public class EfCoreRepositoryBase<TDbContext, TEntity> : EfCoreRepositoryBase<TDbContext, TEntity, int>, IRepository<TEntity>
        where TDbContext : DbContext
        where TEntity : class, IEntity<int>
    {
    }

    public static class RepositoryExtensions
    {
        /// <summary>The DbContext the repository works on (the current unit of work's).</summary>
        public static DbContext GetDbContext<TEntity, TPrimaryKey>(this IRepository<TEntity, TPrimaryKey> repository)
            where TEntity : class, IEntity<TPrimaryKey>
        {
            var unwrapped = Abp.Reflection.ProxyHelper.UnProxy(repository);
            if (unwrapped is IRepositoryWithDbContext withContext) return withContext.GetDbContext();
            throw new ArgumentException("Given repository does not implement " + typeof(IRepositoryWithDbContext).FullName, nameof(repository));
        }
    }

    /// <summary>Implemented by EF repositories so GetDbContext() can reach the context.</summary>
    public interface IRepositoryWithDbContext
    {
        DbContext GetDbContext();
    }
}
