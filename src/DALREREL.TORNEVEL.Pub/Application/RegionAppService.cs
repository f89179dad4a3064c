/*
 * Serves region data from a repository of Area entities keyed by string, and only reads from it.
 * Get returns one level of areas under a parent, mapped to AreaDto. GetFullName joins an area's
 * ancestor names. GetAllList and GetChildList build nested name and code lists, with N holding
 * AreaName, V holding AreaCode and R holding the children.
 */
using Abp.Application.Services.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using AutoMapper.Configuration;
using Abp.Auditing;
using Microsoft.EntityFrameworkCore;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using Abp.Application.Services;

namespace DALREREL.TORNEVEL.Pub.Application
{
    public class RegionAppService : ApplicationService, IRegionAppService
    {
        readonly IRepository<Area, string> _areaRepository;

        public RegionAppService(IRepository<Area, string> areaRepository)
        {
            _areaRepository = areaRepository;
        }

        /// <summary>
        /// 根据级别获取地区
        /// </summary>
        [DisableAuditing]
        public ListResultDto<AreaDto> Get(int areaLevel = 1, string parentId = null)
        {
            // With the default null parentId, only areas whose ParentId is null match, so the call
            // returns top-level entries of the given level.
            var list = _areaRepository.GetAll().Where(x => x.AreaLevel == areaLevel && x.ParentId == parentId).ToList();

            return new ListResultDto<AreaDto>(ObjectMapper.Map<List<AreaDto>>(list));
        }

        /// <summary>
        /// 获取地区全称
        /// </summary>
        [DisableAuditing]
        public string GetFullName(string Id)
        {
            var entity = _areaRepository.Get(Id);
            // Ancestors are every area whose Id occurs inside the entity's InsideCode string, and
            // sorting by AreaLevel after loading puts the top level first. For example, a
            // province, a city and a district named A, B and C give "A.B.C".
            var list = _areaRepository.GetAll().Where(x => entity.InsideCode.Contains(x.Id)).ToList().OrderBy(x => x.AreaLevel);

            return string.Join(".", list.Select(x => x.AreaName));
        }

        /// <summary>
        /// Level 1 gives a flat list for one parent. Levels 2 and 3 ignore parentId and return
        /// positional arrays with no parent names, so a caller pairs them with the level-1 list by
        /// index. Any other level returns null.
        /// </summary>
        public object GetAllList(int areaLevel = 1, string parentId = null)
        {
            if (areaLevel == 1)
            {
                var childList = _areaRepository.GetAll().Where(x => x.AreaLevel == areaLevel && x.ParentId == parentId).ToList();
                List<object> list = new List<object>();
                foreach (var item in childList)
                {
                    list.Add(new {
                        N = item.AreaName,
                        V = item.AreaCode
                    });
                }

                return list;
            }
            else if (areaLevel == 2)
            {
                // Each level is loaded in one query and grouped in memory, rather than querying
                // once per province.
                var provinceList = _areaRepository.GetAll().Where(x => x.AreaLevel == 1).ToList();
                var cityList = _areaRepository.GetAll().Where(x => x.AreaLevel == 2).ToList();
                List<object> list = new List<object>();
                foreach (var pItem in provinceList)
                {
                    var cityItems = cityList.Where(x => x.ParentId == pItem.Id).ToList();
                    List<object> subList = new List<object>();
                    foreach (var item in cityItems)
                    {
                        subList.Add(new
                        {
                            N = item.AreaName,
                            V = item.AreaCode
                        });
                    }
                    // A province without cities still adds an empty list, which keeps index i
                    // pointing at the i-th province.
                    list.Add(subList);
                }

                return list;
            }
            else if (areaLevel == 3)
            {
                var provinceList = _areaRepository.GetAll().Where(x => x.AreaLevel == 1).ToList();
                var cityList = _areaRepository.GetAll().Where(x => x.AreaLevel == 2).ToList();
                var districtList = _areaRepository.GetAll().Where(x => x.AreaLevel == 3).ToList();
                
                List<object> list = new List<object>();
                foreach (var pItem in provinceList)
                {
                    var cityItems = cityList.Where(x => x.ParentId == pItem.Id).ToList();
                    List<object> subList = new List<object>();
                    foreach (var cityItem in cityItems)
                    {
                        // Districts are grouped under each city the same way, giving lists nested
                        // three deep: province, city, district.
                        var districtItems = districtList.Where(x => x.ParentId == cityItem.Id).ToList();
                        List<object> subList2 = new List<object>();
                        foreach (var districItem in districtItems)
                        {
                            subList2.Add(new
                            {
                                N = districItem.AreaName,
                                V = districItem.AreaCode
                            });
                        }
                        subList.Add(subList2);
                    }
                    list.Add(subList);
                }

                return list;
            }

            return null;
            
        }

        public object GetChildList()
        {
            // The whole table is loaded once without change tracking, and all recursion below
            // filters this in-memory list.
            var list = _areaRepository.GetAll().AsNoTracking().ToList();
            var plist = list.Where(x => x.ParentId == null);

            List<object> newlist = new List<object>();

            foreach (var item in plist)
            {
                newlist.Add(new
                {
                    N = item.AreaName,
                    V = item.AreaCode,
                    R = GetChild(item.Id, list)
                });
            }

            return newlist;
        }

        /// <summary>
        /// Builds the subtree under parentId by depth-first recursion. Each call scans the full
        /// list, so the work is roughly the node count times the list length. Leaves get no R
        /// property at all rather than an empty one.
        /// </summary>
        List<object> GetChild(string parentId, List<Area> list) {
            List<object> result = new List<object>();

            foreach (var item in list.Where(x => x.ParentId == parentId))
            {
                var childs = GetChild(item.Id, list);
                if (childs.Count > 0)
                {
                    result.Add(new
                    {
                        N = item.AreaName,
                        V = item.AreaCode,
                        R = childs
                    });
                }
                else
                {
                    result.Add(new
                    {
                        N = item.AreaName,
                        V = item.AreaCode
                    });
                }
            }

            return result;
        }
    }
}
