/*
 * Maps roles to Sys_Roles with a string GUID key. A role's function grants are
 * RolePermissionSetting rows, which derive from PermissionSetting and add the RoleId that links
 * each grant to SysRole.Permissions.
 */
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DALREREL.TORNEVEL.Authorization.Roles
{
    /// <summary>
    /// 角色
    /// </summary>
    [Table("Sys_Roles")]
    public class SysRole : FullAuditedEntity<string>
    {
        [MaxLength(50)]
        public virtual string RoleCode { get; set; }

        [MaxLength(100)]
        public virtual string RoleName { get; set; }

        public virtual string Remark { get; set; }

        /// <summary>
        /// 数据范围：1 本机构，2 管理的部门，3 本部门及本人
        /// </summary>
        public virtual string DataRange { get; set; }

        public virtual string ParentId { get; set; }

        public virtual bool IsStatic { get; set; }

        public virtual bool IsDefault { get; set; }

        public virtual bool IsSubAdmin { get; set; }

        public virtual int OrderNo { get; set; }

        public virtual Guid? OrgId { get; set; }

        [ForeignKey("RoleId")]
        public virtual ICollection<RolePermissionSetting> Permissions { get; set; }

        public SysRole()
        {
            // Each new role gets a GUID string key before it is saved; when a role is loaded, the
            // stored Id overwrites this value.
            Id = Guid.NewGuid().ToString();
        }
    }

    /// <summary>
    /// 角色权限
    /// </summary>
    public class RolePermissionSetting : PermissionSetting
    {
        /// <summary>
        /// Matches SysRole's string key; PermissionChecker groups the granted rows by this value to
        /// build its cache.
        /// </summary>
        public virtual string RoleId { get; set; }
    }
}
