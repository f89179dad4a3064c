/*
 * Turns an area Id into its full name by joining the names of the areas recorded in its InsideCode
 * path.
 */
using Abp.Domain.Repositories;
using Abp.Domain.Services;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub.Domain.Service
{
    /// <summary>
    /// 区域管理领域服务
    /// </summary>
    public class RegionManage : DomainService
    {
        private readonly IRepository<Area, string> _areaRepository;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="areaRepository"></param>
        public RegionManage(IRepository<Area, string> areaRepository)
        {
            _areaRepository = areaRepository;
        }
        /// <summary>
        /// 获取全称通过Id
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public string GetFullNameById(string Id)
        {
            var entity = _areaRepository.Get(Id);
            // An area is included when its Id occurs anywhere within the InsideCode string. The
            // matches are sorted by AreaLevel in memory and their names joined with single spaces,
            // so levels 1, 2 and 3 named A, B and C give "A B C".
            var query = _areaRepository.GetAll().AsNoTracking().Where(x => entity.InsideCode.Contains(x.Id)).ToList().OrderBy(x => x.AreaLevel);
            return string.Join(" ", query.Select(x => x.AreaName));
        }
    }
}
