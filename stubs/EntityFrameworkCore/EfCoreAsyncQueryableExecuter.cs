// Stand-in for Abp.EntityFrameworkCore (not served): runs ABP's async query calls (AsyncCrudAppService's counts and lists) through EF Core.
using Abp.Dependency;
using Abp.Linq;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Abp.EntityFrameworkCore
{
    public class EfCoreAsyncQueryableExecuter : IAsyncQueryableExecuter, ISingletonDependency
    {
        /// <summary>
        /// A source that is not IAsyncEnumerable runs synchronously here, where EF Core's
        /// CountAsync would throw for it.
        /// </summary>
        public Task<int> CountAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default) =>
            queryable is IAsyncEnumerable<T> ? EntityFrameworkQueryableExtensions.CountAsync(queryable, cancellationToken) : Task.FromResult(queryable.Count());

        public Task<List<T>> ToListAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default) =>
            queryable is IAsyncEnumerable<T> ? EntityFrameworkQueryableExtensions.ToListAsync(queryable, cancellationToken) : Task.FromResult(queryable.ToList());

        public Task<T> FirstOrDefaultAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default) =>
            queryable is IAsyncEnumerable<T> ? EntityFrameworkQueryableExtensions.FirstOrDefaultAsync(queryable, cancellationToken) : Task.FromResult(queryable.FirstOrDefault());

        public Task<bool> AnyAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default) =>
            queryable is IAsyncEnumerable<T> ? EntityFrameworkQueryableExtensions.AnyAsync(queryable, cancellationToken) : Task.FromResult(queryable.Any());
    }
}
