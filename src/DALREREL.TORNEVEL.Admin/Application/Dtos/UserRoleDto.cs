/*
 * Carries one user-to-role assignment keyed by a Guid, holding the user and role as nested DTOs
 * alongside flat role code and name fields.
 */
using Abp.ObjectMapping;
using System;
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using DALREREL.TORNEVEL.Admin.Dtos;
using DALREREL.TORNEVEL.Authorization.Users;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using System.ComponentModel.DataAnnotations;
using Abp.Domain.Entities.Auditing;

namespace DALREREL.TORNEVEL.Admin.Application.Dtos
{
    /// <summary>
    /// AutoMapper copies SysUserRole values into the properties with matching names.
    /// </summary>
    [AutoMapFrom(typeof(SysUserRole))]
    public class UserRoleDto : EntityDto<Guid>
    {

        public virtual long UserId { get; set; }

        public virtual string RoleId { get; set; }

        public virtual CreateUserDto User { get; set; }

        public virtual DALREREL.TORNEVEL.Admin.Dtos.RoleDto Role { get; set; }

        /// <summary>
        /// This sits beside Role so callers can read the code without loading the nested role.
        /// </summary>
        public string RoleCode { get; set; }

        public string RoleName { get; set; }

        public virtual string Remark { get; set; }

    }
}
