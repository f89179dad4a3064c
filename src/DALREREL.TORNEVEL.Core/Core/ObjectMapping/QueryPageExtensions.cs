/*
 * Sorting and paging helpers for IQueryable driven by ABP request DTOs. Call ApplyOrder before
 * ApplyPage so the page is cut from the sorted sequence.
 */
using Abp.Application.Services.Dto;
using Abp.Linq.Extensions;
using System.Linq;
using System.Linq.Dynamic.Core;

namespace DALREREL.TORNEVEL.Core.ObjectMapping
{
    /// <summary>
    /// 查询排序、分页
    /// </summary>
    public static class QueryPageExtensions
    {
        /// <summary>
        /// 按请求的 Sorting 排序(为空时不排序)
        /// </summary>
        public static IQueryable<T> ApplyOrder<T>(this IQueryable<T> query, ISortedResultRequest input)
        {
            // Sorting is a Dynamic LINQ expression such as "Name desc".
            return string.IsNullOrWhiteSpace(input.Sorting) ? query : query.OrderBy(input.Sorting);
        }

        /// <summary>
        /// 按请求的 SkipCount、MaxResultCount 分页
        /// </summary>
        public static IQueryable<T> ApplyPage<T>(this IQueryable<T> query, IPagedResultRequest input)
        {
            // Skips SkipCount rows and takes MaxResultCount rows.
            return query.PageBy(input);
        }
    }
}
