using Abp.Application.Services;
using System;
using DALREREL.TORNEVEL.SI.Application.Dtos;

namespace DALREREL.TORNEVEL.SI.Application
{
    /// <summary>
    /// 化验主表(化验通知单)
    /// </summary>
    public interface IAssayMainAppService : IAsyncCrudAppService<AssayMainDto, Guid, AssayInputDto>
    {
    }
}
