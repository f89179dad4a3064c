/*
 * Declares the data authority service: standard CRUD plus a batch Save that reports whether any
 * row was written.
 */
using Abp.Application.Services;
using DALREREL.TORNEVEL.Contract.Application.Dtos;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using DALREREL.TORNEVEL.Core.Dto;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALREREL.TORNEVEL.Contract.Application
{
    public interface IConDataAuthorityAppService : IAsyncCrudAppService<ConDataAuthorityDto, Guid, RequestQueryBaseDto>
    {
        Task<bool> Save(IList<ConDataAuthority> input,int type);
    }
}
