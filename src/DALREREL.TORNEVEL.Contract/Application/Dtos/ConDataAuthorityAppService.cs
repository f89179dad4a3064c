/*
 * Saves a batch of data authority records in one call, on top of the standard CRUD operations.
 * Records without an Id are inserted, and the rest are overwritten.
 */
using Abp.Application.Services;
using Abp.Authorization;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using DALREREL.TORNEVEL.Core.Dto;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using Abp.Application.Services.Dto;
using Microsoft.EntityFrameworkCore;
using Abp.Auditing;
using Abp.EntityFrameworkCore.Repositories;

namespace DALREREL.TORNEVEL.Contract.Application.Dtos
{
    [AbpAuthorize]
    public class ConDataAuthorityAppService : AsyncCrudAppService<ConDataAuthority, ConDataAuthorityDto, Guid, RequestQueryBaseDto>, IConDataAuthorityAppService
    {
        public ConDataAuthorityAppService(IRepository<ConDataAuthority, Guid> respository)
            : base(respository)
        {
        }

        /// <summary>
        /// Items with the default Guid are inserted. Other items are mapped to a new instance,
        /// attached and marked Modified, so all their columns are overwritten. One SaveChangesAsync
        /// call writes everything, and true means at least one row was affected, so an empty list
        /// returns false.
        /// </summary>
        [DisableAuditing]
        public async Task<bool> Save(IList<ConDataAuthority> input,int type)
        {
            foreach (var item in input)
            {
                if (item.Id == default(Guid))
                {
                    await Repository.InsertAsync(item);
                }
                else
                {
                    var pla = base.ObjectMapper.Map<ConDataAuthority>(item);
                    Repository.GetDbContext().Attach(pla);
                    Repository.GetDbContext().Entry(pla).State = EntityState.Modified;
                }
            }
            int i= await CurrentUnitOfWork.SaveChangesAsync();
            return i > 0 ? true : false;
        }
    }
}
