/*
 * Exposes warehouse CRUD and listing on top of ABP's AsyncCrudAppService. Lists show only
 * warehouses with no OrgId or with the user's own OrgId. Create and update also store the
 * warehouse's attachments through AttachmentManage under the key "Pub_Warehouse" plus the
 * warehouse Id, and GetAsync reads them back by that key. GetWarhouseIndexList runs raw SQL
 * through Dapper to total stock per warehouse, and returns entries with split coordinates.
 * UserService, AttachmentManage and RegionManage are public properties that are not set in the
 * constructor.
 */
using Abp.Auditing;
using Abp.Dapper.Repositories;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALREREL.TORNEVEL.Core.Application;
using Abp.Linq.Extensions;
using DALREREL.TORNEVEL.Organizations;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.Pub.Domain.Service;

namespace DALREREL.TORNEVEL.Pub.Application.Services
{
    /// <summary>
    /// 仓库管理
    /// </summary>
    public class WarehouseAppService : AsyncCrudAppService<Warehouse, WarehouseDto, Guid, WarehouseSearchDto>
    {
        private readonly IRepository<OrganizationUnit, Guid> _orgRepository;
        private readonly IRepository<Attachments, Guid> _attrRepository;
        /// <summary>
        /// Used only for the raw SQL in GetWarhouseIndexList.
        /// </summary>
        private readonly IDapperRepository<Warehouse, Guid> _dapperRepository;

        public AttachmentManage attachmentManage { get; set; }
        /// <summary>
        /// 地区管理
        /// </summary>
        public RegionManage regionManager { get; set; }
        /// <summary>
        /// Supplies the current user's OrgId, which CreateAsync and the list methods use to scope
        /// warehouses.
        /// </summary>
        public UserService _userService { get; set; }

        public WarehouseAppService(IRepository<Warehouse, Guid> respository,
            IRepository<OrganizationUnit, Guid> orgRepository
            , IDapperRepository<Warehouse, Guid> dapperRepository, IRepository<Attachments, Guid> attrRepository) : base(respository)
        {
            _orgRepository = orgRepository;
            _attrRepository = attrRepository;
            _dapperRepository = dapperRepository;
        }

        #region 基本方法
        /// <summary>
        /// 添加仓库
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public override async Task<WarehouseDto> CreateAsync(WarehouseDto input)
        {
            var entity = MapToEntity(input);

            // A system warehouse (IsSys) gets no OrgId, so every organization's list includes it;
            // otherwise it belongs to the caller's organization.
            entity.OrgId = input.IsSys ? default(Guid?) : _userService.OrgId;

            // AllowType follows from OrgId: 1 for a warehouse with no organization, 2 for one
            // owned by an organization.
            entity.AllowType = entity.OrgId == null ? 1 : 2;

            // The insert and the attachment batch share one unit of work, so Complete commits both
            // together; an exception before Complete leaves neither saved.
            using (IUnitOfWorkCompleteHandle unitOfWork = UnitOfWorkManager.Begin())
            {
                entity = Repository.Insert(entity);
                // Attachments are optional; a null or empty list skips the batch.
                if (input.Attachments != null && input.Attachments.Count > 0)
                {
                    var model = ObjectMapper.Map<List<Attachments>>(input.Attachments);
                    // Attachments are keyed by table name plus the new warehouse Id as text, the
                    // same pair GetAsync reads with.
                    attachmentManage.BatchInsert(model, $"Pub_Warehouse", entity.Id.ToString());
                }
                unitOfWork.Complete();
            }
            return MapToEntityDto(entity);

        }

        /// <summary>
        /// 更新仓库
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public override async Task<WarehouseDto> UpdateAsync(WarehouseDto input)
        {
            // Loads the stored entity and copies input onto it, so the update changes the existing
            // row rather than adding one.
            var entity = await GetEntityByIdAsync(input.Id);
            MapToEntity(input, entity);

            // With a null or empty list BatchUpdate is not called, so this method leaves the
            // stored attachments as they are.
            if (input.Attachments != null && input.Attachments.Count > 0)
            {
                var model = ObjectMapper.Map<List<Attachments>>(input.Attachments);
                attachmentManage.BatchUpdate(model, $"Pub_Warehouse", entity.Id.ToString());
            }
            // Flushes the changes before mapping, so the returned dto reflects the saved entity.
            await CurrentUnitOfWork.SaveChangesAsync();
            return MapToEntityDto(entity);
        }
        #endregion


        /// <summary>
        /// 根据仓库id查询
        /// </summary>
        [DisableAuditing]
        public override async Task<WarehouseDto> GetAsync(EntityDto<Guid> input)
        {
            // Not filtered by OrgId, unlike the list methods, so any warehouse can be fetched by
            // its Id.
            var entity = Repository.GetAll().Where(x => x.Id == input.Id).FirstOrDefault();

            var dto = MapToEntityDto(entity);
            // Reads attachments with the same table name and id string that CreateAsync and
            // UpdateAsync use.
            dto.Attachments = ObjectMapper.Map<IList<AttachmentsDto>>(attachmentManage.GetList("Pub_Warehouse", input.Id.ToString()));
            return dto;
        }

        /// <summary>
        /// 根据条件查询仓库,分页显示
        /// </summary>
        /// <returns></returns>
        [DisableAuditing]
        public async override Task<PagedResultDto<WarehouseDto>> GetAllAsync(WarehouseSearchDto input)
        {
            int totalCount = 0;
            // 查人事权限
            var query = Repository.GetAll().Where(x => x.OrgId == null || x.OrgId == _userService.OrgId);

            // An empty Title returns all visible warehouses; otherwise WHName must contain it.
            if (!string.IsNullOrEmpty(input.Title))
            {
                query = query.Where(x => x.WHName.Contains(input.Title));
            }
            // Counts before paging, so TotalCount covers every match, not just the current page.
            totalCount = await query.CountAsync();
            // Ordering by Id gives paging a stable order; PageBy then applies the skip count and
            // page size carried by input.
            var posts = await query.OrderBy(x => x.Id).PageBy(input).ToListAsync();
            return new PagedResultDto<WarehouseDto>(totalCount, ObjectMapper
                .Map<List<WarehouseDto>>(posts));

        }

        /// <summary>
        /// 删除仓库信
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public override async Task DeleteAsync(EntityDto<Guid> input)
        {
            // Adds nothing to the base delete.
            await base.DeleteAsync(input);
        }
        /// <summary>
        /// Returns every visible warehouse as a ListResultDto, without paging, ordered by WHCode.
        /// </summary>
        [Abp.Auditing.DisableAuditing]
        public object GetListWarhouseDto(int type, string keyWord)
        {
            var warhouseList = Repository.GetAll().Where(x => x.OrgId == null || x.OrgId == _userService.OrgId);

            // Type 0 means any WHType; any other value must match exactly.
            if (type != 0)
            {
                warhouseList = warhouseList.Where(x => x.WHType == type);
            }
            // Blank or whitespace-only keywords are ignored.
            if (!string.IsNullOrWhiteSpace(keyWord))
            {
                warhouseList = warhouseList.Where(x => x.WHName.Contains(keyWord));
            }

            warhouseList = warhouseList.OrderBy(x => x.WHCode);

            // ToList runs the query once, before the results are mapped.
            return new ListResultDto<WarehouseDto>(ObjectMapper.Map<List<WarehouseDto>>(warhouseList.ToList()));
        }

        /// <summary>
        /// Lists the warehouses that have stock rows for the user's organization, each with its
        /// summed amount and coordinates.
        /// </summary>
        public object GetWarhouseIndexList()
        {
            // The inner join drops warehouses with no Pub_stockexisting rows for the org; the sum
            // is aliased as Remark so Dapper can place it in a Warehouse property.
            string sql =
                @" select bbb.amount as Remark,aaa.Id,aaa.WHName,aaa.WHAddress,aaa.Coordinate from (
                select whid,sum(amount) amount from Pub_stockexisting where orgid=@OrgId group by WHId
                ) bbb join Pub_Warehouse aaa on  bbb.WHId =aaa.Id";

            // The Dapper results are materialized first; the projection then runs in memory over
            // that list when the caller enumerates the result.
            var x = from item in _dapperRepository.Query<Warehouse>(sql, new { OrgId = _userService.OrgId })
                .ToList()
                     select new
                     {
                         // name appends the total in tonnes, so WHName A with Remark 12.5 gives
                         // A【12.5吨】. Coordinate is read as lat,lng, so 30.1,120.2 gives lat 30.1
                         // and lng 120.2. An empty Coordinate gives nulls, and a value with no
                         // comma makes index 1 throw.
                         item.Id,
                         name = $"{item.WHName}【{item.Remark}吨】",
                         item.WHAddress,
                         item.Coordinate,
                         lat = string.IsNullOrEmpty(item.Coordinate) ? null : item.Coordinate.Split(',')[0],
                         lng = string.IsNullOrEmpty(item.Coordinate) ? null : item.Coordinate.Split(',')[1]
                     };
            return x;
        }
    }
}
