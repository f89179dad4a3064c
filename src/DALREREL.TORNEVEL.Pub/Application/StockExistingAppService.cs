/*
 * Serves read-only stock queries for the current user's organisation, and every query filters
 * stock records by `UserService.OrgId`. `GetAll` sums quantities per warehouse and product,
 * `GetWareHouseInStock` lists the warehouses that have any stock record, and `GetAreaProductList`
 * pages the raw records of one product in one warehouse. `UserService` is set through its
 * property, and its `OrgId` must hold a value before any method runs.
 */
namespace DALREREL.TORNEVEL.Pub.Application
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Dynamic.Core;
    using Abp.Application.Services;
    using Abp.Application.Services.Dto;
    using Abp.Authorization;
    using Abp.Domain.Repositories;
    using Abp.UI;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Query;
    using DALREREL.TORNEVEL.Core;
    using DALREREL.TORNEVEL.Core.Application;
    using DALREREL.TORNEVEL.Pub.Application.Dtos;
    using DALREREL.TORNEVEL.Pub.Domain.Entities;

    [AbpAuthorize]
    public class StockExistingAppService : ApplicationService
    {
        private readonly IRepository<StockExisting, Guid> _stockExistingRepository;
        private readonly IRepository<Warehouse, Guid> _wareHouseRepository;
        public UserService UserService { get; set; }

        public StockExistingAppService(
            IRepository<StockExisting, Guid> stockExistingRepository,
            IRepository<Warehouse, Guid> wareHouseRepository)
        {
            _stockExistingRepository = stockExistingRepository;
            _wareHouseRepository = wareHouseRepository;
        }

        /// <summary>
        /// 获取库存列表
        /// </summary>
        /// <param name="whId"></param>
        /// <returns></returns>
        public PagedResultDto<StockExistingDto> GetAll(Guid? whId)
        {
            // `OrgId.Value` throws if the current user has no organisation; `AsNoTracking` fits
            // because the records are only read.
            var query = _stockExistingRepository.GetAll().AsNoTracking().Where(x => x.OrgId == UserService.OrgId.Value);

            // With no `whId`, records from every warehouse of the organisation are kept.
            if (whId.HasValue)
            {
                query = query.Where(x => x.WHId == whId);
            }

            // Groups rows per warehouse and product and adds their amounts. For example, two rows
            // for the same pair with amounts 3 and 5 become one row with amount 8. `Max` picks one
            // name, model and unit per group.
            var entities = query.GroupBy(x => new { x.WHId, x.ProductId })
                        .Select(x => new StockExisting
                        {
                            WHId = x.Key.WHId,
                            ProductId = x.Key.ProductId,
                            WHName = x.Max(o=>o.WHName),
                            ProductName = x.Max(o => o.ProductName),
                            ProductModel = x.Max(o => o.ProductModel),
                            Unit = x.Max(o => o.Unit),
                            Amount = x.Sum(o => o.Amount),
                        }).ToList();

            // The total count is passed as 0, and the whole grouped list goes in the items.
            return new PagedResultDto<StockExistingDto>(0, ObjectMapper.Map<List<StockExistingDto>>(entities));
        }

        /// <summary>
        /// 查询有库存记录的仓库
        /// </summary>
        /// <returns></returns>
        public PagedResultDto<WarehouseDto> GetWareHouseInStock()
        {
            // Keeps only warehouses whose Id appears among the warehouse Ids of this
            // organisation's stock records. The filter is built as a subquery.
            var entities=_wareHouseRepository.GetAll().Where(wh => 
            _stockExistingRepository.GetAll().Where(o => o.OrgId == UserService.OrgId.Value).GroupBy(o=>o.WHId).Select(o=>o.Key).Contains(wh.Id)
            ).ToList();

            return new PagedResultDto<WarehouseDto>(0, ObjectMapper.Map<List<WarehouseDto>>(entities));
        }

        /// <summary>
        /// 指定物品在仓库中明细的库存记录
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<PagedResultDto<StockExistingDto>> GetAreaProductList(StockFlowSearchDto input)
        {
            var query = _stockExistingRepository.GetAll().AsNoTracking()
                .Where(x => x.OrgId == UserService.OrgId.Value && x.WHId == input.InOutWHId && x.ProductId == input.ProductId);

            // Counts before paging, so `totalCount` covers every matching record and not just one
            // page.
            var totalCount = await query.CountAsync();

            // `Sorting` is a string that System.Linq.Dynamic.Core turns into an ordering
            // expression.
            query = query.OrderBy(input.Sorting)
                    .Skip(input.SkipCount)
                    .Take(input.MaxResultCount);

            var entities = await query.ToListAsync();

            return new PagedResultDto<StockExistingDto>(totalCount, ObjectMapper.Map<List<StockExistingDto>>(entities));
        }
    }
}
