/*
 * Serves create, read, update and list operations for dictionary data entries, each tied to one
 * dictionary through DictId. Create and update save the unit of work before mapping back, so the
 * returned DTO reflects the stored row. The paged listing filters by dictionary and an optional
 * keyword on name or code and sorts by code. The unpaged list also keeps only enabled, undeleted
 * entries.
 */
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Auditing;
using Abp.Domain.Repositories;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub.Application.Services
{
    public class DictDataAppService : AsyncCrudAppService<DictData, DictDataDto, Guid, DictDataDtoGetAllInput>
    {

        public DictDataAppService(IRepository<DictData, Guid> respository) : base(respository)
        {
        }

        [DisableAuditing]
        public override Task<DictDataDto> GetAsync(EntityDto<Guid> input)
        {
            var entity = this.Repository.GetAllIncluding(m => m.DictType).Where(x => x.Id == input.Id).FirstOrDefault();
            return base.GetAsync(input);
        }

        public override async Task<DictDataDto> CreateAsync(DictDataDto input)
        {
            var entity = MapToEntity(input);
            await Repository.InsertAsync(entity);
            // Saving before mapping lets values set during the save appear in the returned DTO.
            await CurrentUnitOfWork.SaveChangesAsync();
            return MapToEntityDto(entity);
        }

        public override async Task<DictDataDto> UpdateAsync(DictDataDto input)
        {
            // Loads the existing entity so the mapping below overwrites its fields in place before
            // the save.
            var entity = await GetEntityByIdAsync(input.Id);
            MapToEntity(input, entity);
            await CurrentUnitOfWork.SaveChangesAsync();
            return MapToEntityDto(entity);
        }

        [DisableAuditing]
        public override async Task<PagedResultDto<DictDataDto>> GetAllAsync(DictDataDtoGetAllInput input)
        {
            // Guid.Parse throws if DictId is null or not a GUID, so the request fails before any
            // query runs.
            var query = Repository.GetAll().Where(m => m.DictId == Guid.Parse(input.DictId));
            if (!string.IsNullOrEmpty(input.KeyWord))
            {
                query = query.Where(x => x.DataName.Contains(input.KeyWord) || x.DataCode.Contains(input.KeyWord));
            }
            // The count is taken before paging, so with 25 matches, SkipCount 20 and
            // MaxResultCount 10, five items return with a total of 25.
            int totalCount = await query.CountAsync();
            var dataOrder = await query.OrderBy(m => m.DataCode)
                .Skip(input.SkipCount).Take(input.MaxResultCount).ToListAsync();



            return new PagedResultDto<DictDataDto>(totalCount, ObjectMapper.Map<List<DictDataDto>>(dataOrder));
        }

        [DisableAuditing]
        public ListResultDto<DictDataDto> GetListResultDto(Guid dictId, string keyWord)
        {
            // There is no paging, so every matching entry is returned, ordered by code.
            var list = Repository.GetAll().Where(x => x.DictId == dictId && x.Enabled && !x.IsDeleted);
            if (!string.IsNullOrEmpty(keyWord))
            {
                list = list.Where(x => x.DataName.Contains(keyWord) || x.DataCode.Contains(keyWord));
            }
            var result = list.OrderBy(x => x.DataCode).ToList();
            return new ListResultDto<DictDataDto>(ObjectMapper.Map<List<DictDataDto>>(result));
        }
    }
}
