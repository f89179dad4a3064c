/*
 * Repository helper for editing child collections: it deletes the tracked children that the
 * submitted edit no longer lists.
 */
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.EntityFrameworkCore.Repositories;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALREREL.TORNEVEL.Core.DbConfig
{
    public static class RepositoryExtensions
    {
        /// <summary>
        /// 编辑明细时删除提交中已不存在的明细（与 CollectionResolver 配合）；本次新增的明细不删除
        /// </summary>
        public static void UpdateState<T>(this IRepository<T, Guid> repository, List<Guid> keptIds, ICollection<T> current)
            where T : class, IEntity<Guid>
        {
            // A null collection means there is nothing to reconcile.
            if (current == null)
                return;
            var context = repository.GetDbContext();
            // Example: current holds A, B and newly added C, and keptIds holds A, so only B is
            // deleted; C stays because its state is Added. ToList fixes the set before any delete
            // runs.
            foreach (var item in current.Where(x => !keptIds.Contains(x.Id) && context.Entry(x).State != EntityState.Added).ToList())
            {
                repository.Delete(item);
            }
        }
    }
}
