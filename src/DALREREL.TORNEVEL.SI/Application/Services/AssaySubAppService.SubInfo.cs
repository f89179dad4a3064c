/*
 * Serves assay sub-records in two read-only ways: a filtered, sorted and paged list mapped to
 * DTOs, and a flat list of id and assay-number pairs for one contract. Both read through the
 * shared Repository and filter on fields of the related AssayMain record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Authorization;
using Abp.AutoMapper;
using Abp.Linq.Extensions;
using Microsoft.EntityFrameworkCore;
using DALREREL.TORNEVEL.SI.Application.Dtos;
using DALREREL.TORNEVEL.SI.Domain.Entities;
using DALREREL.TORNEVEL.Pub.Application.Services;
using DALREREL.TORNEVEL.TM.Domain.Entities;

namespace DALREREL.TORNEVEL.SI.Application.Services
{
    /// <summary>
    /// 报样子表管理
    /// </summary>
    public partial class AssaySubAppService : AsyncCrudAppService<AssaySub, AssaySubDto, Guid, AssayInputDto>, IAssaySubAppService
    {
        /// <summary>
        /// 获取子表信息
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<PagedResultDto<AssaySubDto>> GetPagedSubInfoList(AssayInputDto input)
        {
            try
            {
                //子表数据集
                var query = QueryableExtensions.WhereIf(Repository.GetAll(), !string.IsNullOrWhiteSpace(input.AssayType), size => size.AssayMain.AssayMode == short.Parse(input.AssayType));
                // The count is taken after the AssayType filter but before sorting and paging, so
                // TotalCount covers every matching row. A non-blank AssayType that is not a number
                // makes short.Parse throw.
                var totalCount = await AsyncQueryableExecuter.CountAsync(query);
                if (input.Sorting != null)
                {
                    // Sorting is a dynamic LINQ string such as "AssayNo desc". When it is null, no
                    // order is set before paging.
                    query = query.OrderBy(input.Sorting);
                }
                // With SkipCount 20 and MaxResultCount 10, rows 21 to 30 are returned.
                query = query.Skip(input.SkipCount);
                query = query.Take(input.MaxResultCount);
                var entities = await AsyncQueryableExecuter.ToListAsync(query);
                return new PagedResultDto<AssaySubDto>
                {
                    Items = entities.MapTo<List<AssaySubDto>>(),
                    TotalCount = totalCount
                };
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 报样单号选择树子表数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<object> GetAssay(EntityDto<Guid> input)//报样单号选择树
        {
            // The rows are only read, so they are not tracked. The filter matches the contract id
            // against AssayMain.ConId.
            var query = from x in Repository.GetAllIncluding(x => x.AssayMain.ContractMain).AsNoTracking()
                        where x.AssayMain.ConId == input.Id
                        select new { x.Id, x.AssayNo };
            var res = await query.ToListAsync();
            // The list is wrapped in an anonymous object, so callers receive it under the property
            // "res".
            return new
            {
                res
            };
        }
    }
}
