using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALREREL.TORNEVEL.Core.DbConfig
{
    public static class RepositoryExtensions
    {
        /// <summary>
        /// 编辑明细时删除提交中已不存在的明细（与 CollectionResolver 配合）
        /// </summary>
        public static void UpdateState<T>(this IRepository<T, Guid> repository, List<Guid> keptIds, ICollection<T> current)
            where T : class, IEntity<Guid>
        {
            if (current == null)
                return;
            foreach (var item in current.Where(x => !keptIds.Contains(x.Id)).ToList())
            {
                repository.Delete(item);
            }
        }
    }
}
