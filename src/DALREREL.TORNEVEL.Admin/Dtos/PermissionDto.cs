/*
 * Maps from an ABP Permission into a tree where each node holds name, display name and
 * description, and Children nests further PermissionDto nodes.
 */
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using Abp.Authorization;
using System.Collections.Generic;

namespace DALREREL.TORNEVEL.Admin.Dtos
{
    [AutoMapFrom(typeof(Permission))]
    public class PermissionDto : EntityDto<string>
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public IList<PermissionDto> Children { get; set; }
    }
}
