/*
 * Provides create, read, list and update operations for products, each limited to the current
 * user's organisation by comparing OrgId with _userService.OrgId. Reads use no-tracking queries
 * that include ProductUnit. The single-product reads load ProductStandards with a second query
 * through the standard repository and attach them before mapping to the DTO. Create stamps the
 * organisation. Update loads a tracked entity with its standards, copies the input onto it, passes
 * the standard ids to UpdateState, marks the entity modified and saves.
 */
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Auditing;
using Abp.Domain.Repositories;
using Abp.EntityFrameworkCore.Repositories;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Core.DbConfig;
using DALREREL.TORNEVEL.Core.Dto;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub.Application.Services
{
    public class PubProductAppService : AsyncCrudAppService<PubProduct, PubProductDto, Guid, RequestQueryBaseDto>
    {
        /// <summary>
        /// Public settable property, so it is filled by property injection rather than the
        /// constructor; every method reads OrgId from it.
        /// </summary>
        public UserService _userService { get; set; }
        private readonly IRepository<ProductStandard, Guid> _ProductStandardRepository;
        public PubProductAppService(IRepository<PubProduct, Guid> respository, IRepository<ProductStandard, Guid> ProductStandardRepository)
          : base(respository)
        {
            this._ProductStandardRepository = ProductStandardRepository;
        }

        [DisableAuditing]
        public async override Task<PubProductDto> GetAsync(EntityDto<Guid> input)
        {

            // The OrgId filter makes a product of another organisation look missing, so the caller
            // gets EntityNotFoundException.
            var entity = this.Repository.GetAllIncluding(x=>x.ProductUnit).AsNoTracking().Where(x => x.Id == input.Id && x.OrgId == this._userService.OrgId).FirstOrDefault();
            if (entity == null) throw new Abp.Domain.Entities.EntityNotFoundException(typeof(PubProduct), input.Id);
            // The entity is untracked, so this assignment only feeds the mapper and is never
            // saved.
            entity.ProductStandards = _ProductStandardRepository.GetAll().Include(x => x.Standard).Where(x => x.Product.Id == input.Id).AsNoTracking().ToList();
            return base.ObjectMapper.Map<PubProductDto>(entity);
        }

        /// <summary>
        /// 获得商品信息
        /// </summary>
        [DisableAuditing]
        public PubProductDto GetProductDto(Guid Id)
        {
            var product = this.Repository.GetAllIncluding(x => x.ProductUnit).AsNoTracking().Where(x => x.Id == Id && x.OrgId == this._userService.OrgId).FirstOrDefault();
            if (product == null) throw new Abp.Domain.Entities.EntityNotFoundException(typeof(PubProduct), Id);
            // Differs from GetAsync by also loading StandardDeductions for each standard.
            product.ProductStandards = _ProductStandardRepository.GetAll().Include(x => x.StandardDeductions).Include(x => x.Standard).Where(x => x.Product.Id == Id).AsNoTracking().ToList();
            return base.ObjectMapper.Map<PubProductDto>(product);
        }
        [DisableAuditing]
        public async override Task<PagedResultDto<PubProductDto>> GetAllAsync(RequestQueryBaseDto input)
        {
            // Only enabled, non-deleted products are listed, while the single-product reads skip
            // these two checks.
            var query = this.Repository.GetAll().Include(x => x.ProductUnit).AsNoTracking().Where(x => x.Enabled && !x.IsDeleted && x.OrgId== this._userService.OrgId);
            if (!string.IsNullOrEmpty(input.KeyWord))
                query = query.Where(x => x.ProductCode.Contains(input.KeyWord) || x.ProductName.Contains(input.KeyWord) || x.Spell.Contains(input.KeyWord));
            // Counted before paging, so the total covers every match: with 45 matches, SkipCount
            // 20 and MaxResultCount 10, items 21 to 30 are returned and the total is 45.
            var count = await query.CountAsync();
            // Ordering by ProductCode keeps page boundaries stable between calls.
            var entities = await query.OrderBy(x=>x.ProductCode).Skip(input.SkipCount).Take(input.MaxResultCount).ToListAsync();
            return new PagedResultDto<PubProductDto>(
                count,
                ObjectMapper.Map<List<PubProductDto>>(entities));
        }

        /// <summary>
        /// 获得商品
        /// </summary>
        [DisableAuditing]
        public ListResultDto<PubProductDto> GetListResultDto(string keyWord)
        {
            var query = this.Repository.GetAll().Include(x => x.ProductUnit).AsNoTracking().Where(x => x.Enabled && !x.IsDeleted&&x.OrgId==this._userService.OrgId);
            if (!string.IsNullOrEmpty(keyWord))
                query = query.Where(x => x.ProductCode.Contains(keyWord) || x.ProductName.Contains(keyWord) || x.Spell.Contains(keyWord));
            // Unpaged, so every match is loaded at once.
            var entities = query.OrderBy(x=>x.ProductCode).ToList();
            return new ListResultDto<PubProductDto>(
    ObjectMapper.Map<List<PubProductDto>>(entities));
        }
        public async override Task<PubProductDto> CreateAsync(PubProductDto input)
        {
            var entity = base.ObjectMapper.Map<PubProduct>(input);
            // Any OrgId carried in the input is overwritten with the caller's organisation.
            entity.OrgId = this._userService.OrgId;
            entity = await Repository.InsertAsync(entity);
            return base.ObjectMapper.Map<PubProductDto>(entity);
        }

        public async override Task<PubProductDto> UpdateAsync(PubProductDto input)
        {
            // Tracked on purpose, so the mapped changes and the standards collection can be saved.
            var entity = Repository.GetAllIncluding(x => x.ProductStandards).Where(x => x.Id == input.Id && x.OrgId == this._userService.OrgId).SingleOrDefault();
            if (entity == null) throw new Abp.Domain.Entities.EntityNotFoundException(typeof(PubProduct), input.Id);
            base.ObjectMapper.Map(input, entity);
            // Requires input.ProductStandards to be non-null, because Select runs on it.
            this._ProductStandardRepository.UpdateState(input.ProductStandards.Select(x => x.Id).ToList(), entity.ProductStandards);
            // Marking the entity Modified makes every scalar column be written, not just the
            // changed ones.
            this.Repository.GetDbContext().Entry(entity).State = EntityState.Modified;
            // Saved here so the returned DTO reflects the stored state.
            await CurrentUnitOfWork.SaveChangesAsync();
            return base.ObjectMapper.Map<PubProductDto>(entity);
        }





    }
}
