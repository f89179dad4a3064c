using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using DALREREL.TORNEVEL.Authorization.Roles;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace DALREREL.TORNEVEL.Admin.Dtos
{
    /// <summary>
    /// AutoMap maps both ways with SysRole by member name. Members that SysRole lacks keep their
    /// defaults. The Id is a string key. FuncIds holds the selected menu Ids, which matches the
    /// string key of ViewMenus. FuncIds stays null unless assigned.
    /// </summary>
    [AutoMap(typeof(SysRole))]
    public class RoleDto : EntityDto<string>
    {
        /// <summary>
        /// 角编码
        /// </summary>
        public string RoleCode { get; set; }
        /// <summary>
        /// 角色名
        /// </summary>
        public string RoleName { get; set; }
        /// <summary>
        /// 数据范围
        /// </summary>
        public string DataRange { get; set; }
        /// <summary>
        /// 父层级
        /// </summary>
        public string ParentId { get; set; }
        /// <summary>
        /// 是否系统角色 
        /// </summary>
        public virtual bool IsStatic { get; set; }
        /// <summary>
        /// 是否子管理员
        /// </summary>
        public virtual bool IsSubAdmin { get; set; }
        /// <summary>
        /// 角色所属机构
        /// </summary>
        public virtual Guid? OrgId { get; set; }
        /// <summary>
        /// 备注 
        /// </summary>
        public virtual string Remark { get; set; }
        /// <summary>
        /// 选中的菜单Ids
        /// </summary>
        public virtual List<string> FuncIds { set; get; }
    }
}
