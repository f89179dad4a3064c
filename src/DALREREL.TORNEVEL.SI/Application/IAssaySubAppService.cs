using Abp.Application.Services;
using System;
using DALREREL.TORNEVEL.SI.Application.Dtos;

namespace DALREREL.TORNEVEL.SI.Application
{
    /// <summary>
    /// SI化验单
    /// </summary>
    public interface IAssaySubAppService : IAsyncCrudAppService<AssaySubDto, Guid, AssayInputDto>
    {
    }
}
