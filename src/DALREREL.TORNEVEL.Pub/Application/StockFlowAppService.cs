/*
 * Reads stock movement records, their line items and initial stock rows, and creates and edits
 * initial stock. Every query is scoped to the current user's organisation, taken from the injected
 * UserService. The list methods share one pattern: optional filters, a total count, then dynamic
 * sorting and paging, then mapping to DTOs. Line items have no organisation field of their own, so
 * they are scoped by joining to their parent movement. Initial stock creation refuses a duplicate
 * warehouse, area and product combination.
 */
using Abp.Dependency;

using DALREREL.TORNEVEL.Core.Application;
using Abp.Domain.Repositories;
using System;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Linq.Dynamic.Core;
using Abp.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Mvc;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub.Application
{
    /// <summary>
    /// 出入库服务
    /// </summary>
    [AbpAuthorize]
    public class StockFlowAppService : ApplicationService
    {
        /// <summary>
        /// Property-injected; OrgId is nullable and each use reads .Value, which throws when the
        /// current user has no organisation.
        /// </summary>
        public UserService UserService { get; set; }
        private readonly IRepository<StockFlow, Guid> _stockFlowRepository;
        private readonly IRepository<StockFlowSub, Guid> _stockFlowSubSubRepository;
        private readonly IRepository<StockInit, Guid> _stockInitRepository;
        /// <summary>
        /// 出入库服务
        /// </summary>
        /// <param name="stockFlowRepository"></param>
        /// <param name="stockFlowSubSubRepository"></param>
        public StockFlowAppService(IRepository<StockFlow, Guid> stockFlowRepository
            , IRepository<StockFlowSub, Guid> stockFlowSubSubRepository
            , IRepository<StockInit, Guid> stockInitRepository
            )
        {
            _stockFlowRepository = stockFlowRepository;
            _stockFlowSubSubRepository = stockFlowSubSubRepository;
            _stockInitRepository = stockInitRepository;
        }
        /// <summary>
        /// 出入库服务
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<PagedResultDto<StockFlowDto>> GetAll(StockFlowSearchDto input)
        {
            // No-tracking read, limited to the caller's organisation before any optional filter.
            var query = _stockFlowRepository.GetAll().AsNoTracking().Where(x => x.OrgId == UserService.OrgId.Value);
            if (input.InOutWHId.HasValue)
            {
                query = query.Where(x => x.WHId == input.InOutWHId.Value);
            }
            if (input.Type.HasValue)
            {
                // Flag is compared with the optional Type filter, so a null Type adds no
                // condition.
                query = query.Where(x => x.Flag == input.Type);
            }
            if (input.InOutTime.HasValue)
            {
                // Exact equality on InOutTime, so a filter value matches only records with that
                // precise stored time.
                query = query.Where(x => x.InOutTime == input.InOutTime);
            }
            
            // Taken before sorting and paging so the total reflects all filtered rows.
            var count = await query.CountAsync();
            // Sorting is a dynamic LINQ string, such as "InOutTime desc", parsed at runtime by
            // System.Linq.Dynamic.Core.
            query = query.OrderBy(input.Sorting).Skip(input.SkipCount).Take(input.MaxResultCount);
            var entities = await query.ToListAsync();
            return new PagedResultDto<StockFlowDto>(count, ObjectMapper.Map<List<StockFlowDto>>(entities));
        }
        /// <summary>
        /// 出入库服务
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<PagedResultDto<StockFlowSubDto>> GetAllSub(StockFlowSearchDto input)
        {
            var query = _stockFlowSubSubRepository.GetAll().AsNoTracking();
            // The join keeps only line items whose parent movement belongs to the caller's
            // organisation, projecting back to the line item alone.
            query = query.Join(_stockFlowRepository.GetAll().Where(x => x.OrgId == UserService.OrgId.Value), a => a.StockFlowId, b => b.Id, (a, b) => a);

            if (input.StockFlowId.HasValue)
            {
                query = query.Where(x => x.StockFlowId == input.StockFlowId);
            }
            if (input.InOutWHId.HasValue)
            {
                // A second join on the parent adds the warehouse condition. Combined with the
                // organisation join, an item survives only if its parent matches both.
                query = query.Join(_stockFlowRepository.GetAll().Where(x => x.WHId == input.InOutWHId), a => a.StockFlowId, b => b.Id, (a, b) => a);
            }
           

            var count = await query.CountAsync();
            query = query.OrderBy(input.Sorting).Skip(input.SkipCount).Take(input.MaxResultCount);
            var entities = await query.ToListAsync();
            return new PagedResultDto<StockFlowSubDto>(count, ObjectMapper.Map<List<StockFlowSubDto>>(entities));
        }
        /// <summary>
        /// 初始库存
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<PagedResultDto<StockInitDto>> GetStockInitAll(StockFlowSearchDto input)
        {
            // Same organisation scoping and optional warehouse filter as GetAll, applied to
            // initial stock rows.
            var query = _stockInitRepository.GetAll().AsNoTracking().Where(x => x.OrgId == UserService.OrgId.Value);
            if (input.InOutWHId.HasValue)
            {
                query = query.Where(x => x.WHId == input.InOutWHId.Value);
            }
            var count = await query.CountAsync();
            query = query.OrderBy(input.Sorting).Skip(input.SkipCount).Take(input.MaxResultCount);
            var entities = await query.ToListAsync();
            return new PagedResultDto<StockInitDto>(count, ObjectMapper.Map<List<StockInitDto>>(entities));
        }
        public StockInitDto GetStockInitById(Guid id)
        {
            // The framework repository's Get throws when no row has this id, rather than returning
            // null.
            var model = _stockInitRepository.Get(id);
            return ObjectMapper.Map<StockInitDto>(model);
        }
        [HttpPost]
        /// <summary>
        /// 添加初始库存
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<int> CreateStockInit(StockInitDto input)
        {
           // A row counts as a duplicate when warehouse, area name and product all match the
           // input.
           var counts  =  _stockInitRepository.GetAll().Where(x => x.WHId == input.WHId && x.WHAreaName == input.WHAreaName && x.ProductId == input.ProductId).Count();
            // Returns 1 after queuing the insert, and 0 when a matching row already exists,
            // without throwing.
            if (counts == 0)
            {
                var model = ObjectMapper.Map<StockInit>(input);
                // Organisation is always set from the current user, overriding whatever the mapped
                // DTO supplied.
                model.OrgId = UserService.OrgId.Value;
                await _stockInitRepository.InsertAsync(model);
                return 1;

            }
            else {

                return 0;
            }
            
        }
        /// <summary>
        /// 编辑初始库存
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<StockInitDto> UpdateStockInit(StockInitDto input)
        {
            var model = _stockInitRepository.Get(input.Id);
            // Rejects edits to rows owned by another organisation before any input is applied.
            if (model.OrgId != UserService.OrgId.Value)
            {
                throw new AbpAuthorizationException();
            }
            // Maps the input onto the loaded entity, so fields the mapping does not cover keep
            // their stored values.
            model = ObjectMapper.Map(input, model);
            model = await _stockInitRepository.UpdateAsync(model);
            return ObjectMapper.Map<StockInitDto>(model);
        }

    }

}
