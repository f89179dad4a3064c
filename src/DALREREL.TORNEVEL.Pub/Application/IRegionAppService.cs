using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Dependency;
using DALREREL.TORNEVEL.Pub.Application.Dtos;

namespace DALREREL.TORNEVEL.Pub.Application
{
    /// <summary>
    /// 区域
    /// </summary>
    public interface IRegionAppService : IApplicationService, ITransientDependency
    {
        /// <summary>
        /// 获取区域 
        /// </summary>
        /// <param name="areaLevel">地区级别，1-省；2-市；3-区/县</param>
        /// <param name="parentId">父级ID，当获取市时填写省ID，当获取区/县时填写市ID</param>
        /// <returns>地区集合</returns>
        ListResultDto<AreaDto> Get(int areaLevel, string parentId);
    }
}
