/*
 * Provides create, read and update operations for ProductStandard records, built on ABP's
 * AsyncCrudAppService, and keeps each record's StandardDeductions collection with it. Reads either
 * eager-load the deductions and the related Standard, or, on the no-tracking path, fetch the
 * deductions with a second query through the StandardDeduction repository. Updates copy the
 * incoming DTO onto the tracked entity, reconcile its deductions, and then save through the
 * current unit of work.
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
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.Core.DbConfig;

namespace DALREREL.TORNEVEL.Pub.Application.Services
{
    public class ProductStandardAppService : AsyncCrudAppService<ProductStandard, ProductStandardDto, Guid, DALREREL.TORNEVEL.Core.Dto.RequestQueryBaseDto>
    {
        /// <summary>
        /// Used for the separate deduction query in GetProductStandardDto and to reconcile
        /// deductions in UpdateAsync.
        /// </summary>
        private readonly IRepository<StandardDeduction, Guid> _StandardDeductionRepository;

        public ProductStandardAppService(IRepository<ProductStandard, Guid> respository, IRepository<StandardDeduction, Guid> StandardDeductionRepository)
         : base(respository)
        {
            _StandardDeductionRepository = StandardDeductionRepository;
        }

        [DisableAuditing]
        public async Task<object> GetProductStandardList(EntityDto<Guid> input,string existIds)
        {
            var query = Repository.GetAllIncluding(x => x.StandardDeductions, x => x.Standard).Where(x => x.ProductId == input.Id);
            if (!string.IsNullOrWhiteSpace(existIds))
            {
                // Contains here is a string test, so a row is dropped when its Id text appears
                // anywhere in existIds, for example inside a comma-separated list of Guids.
                query = query.Where(x =>  !existIds.Contains(x.Id.ToString()));
            }
            var entities = await query.ToListAsync();
            // Projects into an anonymous shape so that callers receive only these fields.
            return ObjectMapper.Map<IList<ProductStandardDto>>(entities).Select(x => new { x.StandardName, x.StandardText, x.DeductionText, x.ProductId, x.RowNum, x.StandardDeductions, x.StandardId, x.StandardNum, x.Symbol, x.Id });
        }

        [DisableAuditing]
        public override async Task<ProductStandardDto> GetAsync(EntityDto<Guid> input)
        {
            var query = Repository.GetAll().Include(x => x.Standard);
            var entity = query.Where(x => x.Id == input.Id).FirstOrDefault();
            // Loads the deductions onto the tracked entity after the query has run, so the mapped
            // DTO includes them.
            await Repository.EnsureCollectionLoadedAsync(entity, x => x.StandardDeductions);
            return ObjectMapper.Map<ProductStandardDto>(entity);
        }

        [DisableAuditing]
        public ProductStandardDto GetProductStandardDto(Guid Id)
        {
            var noAuditEntity = this.Repository.GetAllIncluding(x => x.Standard).AsNoTracking().Where(x => x.Id == Id).FirstOrDefault();
            // Deductions come from a second no-tracking query on ProductStandardId, because only
            // Standard is included above.
            noAuditEntity.StandardDeductions = _StandardDeductionRepository.GetAll().Where(x => x.ProductStandardId == Id).AsNoTracking().ToList();
            return ObjectMapper.Map<ProductStandardDto>(noAuditEntity);
        }

        public override async Task<ProductStandardDto> UpdateAsync(ProductStandardDto input)
        {
            // Deductions are included so the entity's current collection can be passed to
            // UpdateState together with the ids sent in the input.
            var query = Repository.GetAllIncluding(x => x.StandardDeductions);
            var entity = query.Where(x => x.Id == input.Id).SingleOrDefault();

            //赋值顶级的属性
            ObjectMapper.Map(input, entity);
            // 关联对象赋值方法
            _StandardDeductionRepository.UpdateState(input.StandardDeductions.Select(x => x.Id).ToList(), entity.StandardDeductions);

            //设置状态
            Repository.GetDbContext().Entry(entity).State = EntityState.Modified;

            // One save covers the mapped fields, the Modified state and any deduction changes made
            // by UpdateState.
            await CurrentUnitOfWork.SaveChangesAsync();

            return ObjectMapper.Map<ProductStandardDto>(entity);
        }

        public override async Task<ProductStandardDto> CreateAsync(ProductStandardDto input)
        {
            var entity = ObjectMapper.Map<ProductStandard>(input);
            // The entity returned by InsertAsync is mapped back, so the response reflects the
            // inserted record.
            entity = await Repository.InsertAsync(entity);
            return ObjectMapper.Map<ProductStandardDto>(entity);
        }

    }
}
