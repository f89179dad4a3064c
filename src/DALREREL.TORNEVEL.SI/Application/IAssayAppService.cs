/*
 * Adds two paged reject-list queries, both filtered by AssayRejectInputDto, to ABP's async CRUD
 * service over AssayMainDto with Guid keys and AssayInputDto as list input.
 */
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using System;
using System.Threading.Tasks;
using DALREREL.TORNEVEL.SI.Application.Dtos;

namespace DALREREL.TORNEVEL.SI.Application
{
    /// <summary>
    /// SI检验
    /// </summary>
    public interface IAssayAppService : IAsyncCrudAppService<AssayMainDto, Guid, AssayInputDto>
    {
        Task<PagedResultDto<AssayRejectDto>> GetEnRejectList(AssayRejectInputDto input);
        /// <summary>
        /// 检测单位退回列表
        /// 只返回提交或确认的退回记录
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<PagedResultDto<AssayRejectDto>> GetAssayRejectList(AssayRejectInputDto input);
    }
}
