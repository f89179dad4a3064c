/*
 * Application service contract that returns dictionary records in two forms: a flat list of
 * DictDto and a tree of TreeDto nodes.
 */
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using DALREREL.TORNEVEL.Pub.Application.Dtos;

namespace DALREREL.TORNEVEL.Pub.Application.Services
{
    /// <summary>
    /// 字典类型
    /// </summary>
    public interface IDictService : IApplicationService
    {
        ListResultDto<DictDto> GetAllList();

        ListResultDto<TreeDto> GetDictTree();
    }
}
