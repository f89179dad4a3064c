/*
 * Serves the whole Dict table in two shapes, a flat DictDto list and a TreeDto list, each loaded
 * in full through the repository and converted by the object mapper. Both reads skip auditing and
 * apply no filtering or paging.
 */
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Auditing;

using System;
using System.Collections.Generic;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub.Application.Services
{
    public class DictAppService : ApplicationService, IDictService
    {
        private readonly IRepository<Dict, Guid> Repository;

        public DictAppService(IRepository<Dict, Guid> repository)
        {
            Repository = repository;
        }

        [DisableAuditing]
        public ListResultDto<DictDto> GetAllList()
        {
            var entities = Repository.GetAllList();
            return new ListResultDto<DictDto>(ObjectMapper.Map<List<DictDto>>(entities));
        }

        [DisableAuditing]
        public ListResultDto<TreeDto> GetDictTree()
        {
            // Same unfiltered load as GetAllList; only the mapping target differs, so the tree
            // shape comes entirely from the Dict to TreeDto mapping.
            var entities = Repository.GetAllList();
            return new ListResultDto<TreeDto>(ObjectMapper.Map<List<TreeDto>>(entities));
        }
    }
}
