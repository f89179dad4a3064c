/*
 * Provides authorized create, read, update and delete for voyage records that belong to a plan and
 * a node sub. Listing filters on both keys, takes the total count before paging, and then sorts
 * and pages. Update reads the record untracked, maps the input onto it, and forces it to be
 * written as modified.
 */
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Authorization;
using DALREREL.TORNEVEL.TM.Application.Dtos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using Abp.Domain.Repositories;
using System.Threading.Tasks;
using Abp.EntityFrameworkCore.Repositories;
using Abp.Auditing;
using Abp.Linq.Extensions;
using Microsoft.EntityFrameworkCore;
using System.Runtime.CompilerServices;
using DALREREL.TORNEVEL.TM.Domain.Entities;

namespace DALREREL.TORNEVEL.TM.Application.Services
{
    /// <summary>
    /// (船次)中约船次信息服务.
    /// </summary>
    [AbpAuthorize]
    public class VVInfoAppService : ApplicationService
    {
        private readonly IRepository<PlanNodesVVInfo, Guid> _repository; //仓储

        public VVInfoAppService(IRepository<PlanNodesVVInfo, Guid> repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// 获取数据，结果集.
        /// </summary>
        /// <param name="input">查询条件传入.</param>
        /// <returns>数据结果集.</returns>
        [DisableAuditing]
        public async Task<PagedResultDto<PlanNodesVVInfoDto>> GetAll(PlanSubSearchDto input)
        {
            var query = _repository.GetAll().AsNoTracking()
                .Where(x => x.PlanId == input.PlanId)
                .Where(x => x.NodeSubId == input.NodesSubId);

            // The count is taken before paging, so total is the full match count and not the page
            // size.
            var total = await query.CountAsync();
            // Sorting is a runtime string parsed by System.Linq.Dynamic.Core, and PageBy applies
            // the skip and max count from input.
            var list = await query.OrderBy(input.Sorting).PageBy(input).ToListAsync();

            return new PagedResultDto<PlanNodesVVInfoDto>(total, base.ObjectMapper.Map<List<PlanNodesVVInfoDto>>(list));
        }

        /// <summary>
        /// 查询数据.
        /// </summary>
        /// <param name="Id">实体主键.</param>
        /// <returns>用户字典数据.</returns>
        [DisableAuditing]
        public PlanNodesVVInfoDto Get(Guid Id)
        {
            var query = _repository.GetAll().AsNoTracking().Where(x => x.Id == Id); //WARN:查询集合如果不包含Id，会报错
            // FirstOrDefault gives null when no row matches, and that null is passed to the
            // mapper.
            var entity = query.FirstOrDefault();
            return base.ObjectMapper.Map<PlanNodesVVInfoDto>(entity);
        }

        /// <summary>
        /// 创建信息.
        /// </summary>
        /// <param name="input">传入的新建数据实体.</param>
        /// <returns>新建的数据实体.</returns>
        public async Task<PlanNodesVVInfoDto> Create(PlanNodesVVInfoDto input)
        {
            var entity = base.ObjectMapper.Map<PlanNodesVVInfo>(input);
            entity = await _repository.InsertAsync(entity);
            return base.ObjectMapper.Map<PlanNodesVVInfoDto>(entity);
        }

        /// <summary>
        /// 更新信息.
        /// </summary>
        /// <param name="input">传入的更新数据实体.</param>
        /// <returns>更新的数据实体.</returns>
        public async Task<PlanNodesVVInfoDto> Update(PlanNodesVVInfoDto input)
        {
            var query = _repository.GetAll().AsNoTracking().Where(x => x.Id == input.Id); //实体
            // SingleOrDefault throws if more than one row has this Id.
            var entity = query.SingleOrDefault();
            base.ObjectMapper.Map(input, entity);
            // The entity was loaded without tracking, so setting its state to Modified attaches it
            // and marks every property for update. All mapped columns are therefore written.
            _repository.GetDbContext().Entry(entity).State = Microsoft.EntityFrameworkCore.EntityState.Modified; //显示的更新EF提交当前编辑的单据到数据库
            // This saves immediately so that the returned DTO reflects the committed row.
            await CurrentUnitOfWork.SaveChangesAsync();   //提交
            return base.ObjectMapper.Map<PlanNodesVVInfoDto>(entity);
        }

        /// <summary>
        /// 删除.
        /// </summary>
        /// <param name="input">传入的删除数据主键.</param>
        /// <returns>删除的异步任务.</returns>
        public async Task Delete(EntityDto<Guid> input)
        {
            await _repository.DeleteAsync(input.Id);
        }

    }
}
