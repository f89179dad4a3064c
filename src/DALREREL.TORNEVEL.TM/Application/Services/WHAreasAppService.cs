/*
 * Application service for the warehouse-area rows attached to a plan sub-node. Two read methods
 * filter by plan and sub-node, optionally by area name, and page by creation time; the async one
 * also returns the total count. Single reads, inserts, updates and deletes map between entity and
 * DTO through ObjectMapper.
 */
using DALREREL.TORNEVEL.TM.Application.Dtos;
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Auditing;
using Abp.AutoMapper;
using Abp.Domain.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALREREL.TORNEVEL.Contract.Application.Dtos;
using Microsoft.EntityFrameworkCore;
using Abp.Authorization;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using System.Linq.Dynamic.Core;
using Abp.EntityFrameworkCore.Repositories;

namespace DALREREL.TORNEVEL.TM.Application.Services
{
    /// <summary>
    /// With no permission names, AbpAuthorize requires only an authenticated user for every method.
    /// </summary>
    [AbpAuthorize]
    public class WHAreasAppService : ApplicationService
    {
        private readonly IRepository<PlanNodesWHAreas, Guid> _repository;
        private readonly IRepository<PlanNodes, Guid> _planNodesRepository;
        private readonly IRepository<PlanNodesSub, Guid> _planNodesSubRepository;

        public WHAreasAppService(
            IRepository<PlanNodesWHAreas, Guid> repository,
            IRepository<PlanNodes, Guid> planNodesRepository,
            IRepository<PlanNodesSub, Guid> planNodesSubRepository)
        {
            _repository = repository;
            _planNodesRepository = planNodesRepository;
            _planNodesSubRepository = planNodesSubRepository;
        }

        [DisableAuditing]
        public async Task<PagedResultDto<PlanNodesWHAreasDto>> GetAll(PlanSubSearchDto input)
        {
            // Read without change tracking because the rows are only mapped to DTOs; both the plan
            // and sub-node filters always apply.
            var query = _repository.GetAll().AsNoTracking()
                .Where(x => x.PlanId == input.PlanId)
    .Where(x => x.NodeSubId == input.NodesSubId);
            // A null or empty keyword skips the name filter; otherwise Contains gives a substring
            // match.
            if (!string.IsNullOrEmpty(input.Keyword))
            {
                query = query.Where(x => x.WHAreaName.Contains(input.Keyword));
            }

            // Counted before paging, so 45 matches with SkipCount 20 and MaxResultCount 10 return
            // a total of 45 and rows 21 to 30 by creation time.
            var count = await query.CountAsync();
            query = query.OrderBy(x => x.CreationTime).Skip(input.SkipCount).Take(input.MaxResultCount);
            var res = await query.ToListAsync();

            return new PagedResultDto<PlanNodesWHAreasDto>(
                count, ObjectMapper.Map<List<PlanNodesWHAreasDto>>(res)
                );
        }

        /// <summary>
        /// Same filter and paging as GetAll, but synchronous, and the result carries only the page
        /// of rows, not the total.
        /// </summary>
        [DisableAuditing]
        public Abp.Application.Services.Dto.ListResultDto<PlanNodesWHAreasDto> GetNodeWHAreaList(PlanSubSearchDto input)
        {
            var query = _repository.GetAll().AsNoTracking()
                .Where(x => x.PlanId == input.PlanId)
    .Where(x => x.NodeSubId == input.NodesSubId);
            if (!string.IsNullOrEmpty(input.Keyword))
            {
                query = query.Where(x => x.WHAreaName.Contains(input.Keyword));
            }

            var count = query.Count();
            query = query.OrderBy(x => x.CreationTime).Skip(input.SkipCount).Take(input.MaxResultCount);
            var res = query.ToList();

            return new Abp.Application.Services.Dto.ListResultDto<PlanNodesWHAreasDto>(
                ObjectMapper.Map<List<PlanNodesWHAreasDto>>(res)
                );
        }

        public PlanNodesWHAreasDto Get(Guid Id)
        {
            // An Id with no row hands a null entity to the mapper.
            var result = _repository.GetAll().AsNoTracking()
                .Where(x => x.Id == Id).FirstOrDefault();

            return ObjectMapper.Map<PlanNodesWHAreasDto>(result);
        }
        public async Task<PlanNodesWHAreasDto> Create(PlanNodesWHAreasDto input)
        {
            var entity = ObjectMapper.Map<PlanNodesWHAreas>(input);
            entity = await _repository.InsertAsync(entity);
            return ObjectMapper.Map<PlanNodesWHAreasDto>(entity);

        }
        public async Task<PlanNodesWHAreasDto> Update(PlanNodesWHAreasDto input)
        {
            // Loaded untracked, overwritten from the input, then attached as Modified so every
            // column is written; an unknown Id leaves the entity null.
            var entity = _repository.GetAll().AsNoTracking()
                .Where(x => x.Id == input.Id).SingleOrDefault();
            ObjectMapper.Map(input, entity);
            _repository.GetDbContext().Entry(entity).State = EntityState.Modified;

            // Saved at once so the returned DTO reflects the written row.
            await CurrentUnitOfWork.SaveChangesAsync();

            return ObjectMapper.Map<PlanNodesWHAreasDto>(entity);
        }

        public async Task Delete(EntityDto<Guid> input)
        {
            await _repository.DeleteAsync(input.Id);
        }

    }
}
