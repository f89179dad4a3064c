/*
 * Provides CRUD for warehouse areas through ABP's AsyncCrudAppService, adding only a paged list
 * that can be narrowed to one warehouse. It reuses WarehouseSearchDto and reads its Id as the
 * warehouse to filter by, not as an area Id. Create and update pass straight through to the base
 * class.
 */
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Auditing;
using Abp.Domain.Repositories;
using Abp.Extensions;
using AutoMapper.Configuration.Conventions;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALREREL.TORNEVEL.Core.Application;
using Abp.Linq.Extensions;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub.Application.Services
{
    /// <summary>
    /// 区域管理
    /// </summary>
    public class WarehouseAreaAppService : AsyncCrudAppService<WarehouseArea, WarehouseAreaDto, Guid, WarehouseSearchDto>
    {
        private IRepository<Warehouse, Guid> _warehouseRepository;

        public UserService _userService { get; set; }
        public WarehouseAreaAppService(IRepository<WarehouseArea, Guid> respository, IRepository<Warehouse, Guid> warehouseRepository) : base(respository)
        {
            _warehouseRepository = warehouseRepository;
        }
        #region 基本方法

        /// <summary>
        /// 根据条件查询区域列表
        /// </summary>
        /// <returns></returns>
        [DisableAuditing]
        public override async Task<PagedResultDto<WarehouseAreaDto>> GetAllAsync(WarehouseSearchDto input)
        {
            int totalCount = 0;

            // Unlike WarehouseAppService, no OrgId scope is applied to this query.
            var query = Repository.GetAll();

            // Guid.Empty, the default when no Id is sent, returns the areas of every warehouse;
            // any other Id keeps only the areas whose WHId equals it.
            if (input.Id != Guid.Empty)
            {
                query = query.Where(x => x.WHId == input.Id);
            }
            // Counted before paging, so TotalCount spans all matching areas.
            totalCount = await query.CountAsync();
            // Sorted by AreaName before PageBy applies the skip and page size from input; areas
            // sharing a name have no further ordering.
            var posts = await query.OrderBy(x => x.AreaName).PageBy(input).ToListAsync();
            return new PagedResultDto<WarehouseAreaDto>(totalCount, ObjectMapper
                .Map<List<WarehouseAreaDto>>(posts));

        }
        public override Task<WarehouseAreaDto> CreateAsync(WarehouseAreaDto input)
        {
            return base.CreateAsync(input);
        }

        public override Task<WarehouseAreaDto> UpdateAsync(WarehouseAreaDto input)
        {
            return base.UpdateAsync(input);
        }
        #endregion
    }
}
