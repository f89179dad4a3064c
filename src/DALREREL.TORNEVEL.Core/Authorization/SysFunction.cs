/*
 * Defines the permission model. Functions form a soft-deletable tree in Sys_Functions, menus form
 * their own tree in Sys_Menus with a FuncId reference, and the abstract PermissionSetting row
 * (Sys_Permissions) records whether a function id is granted. PermissionGrantInfo is a read-only
 * pair of function id and granted flag, passed to permission store checks.
 */
using Abp.Domain.Entities;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DALREREL.TORNEVEL.Authorization
{
    /// <summary>
    /// 功能（权限点）
    /// </summary>
    [Table("Sys_Functions")]
    public class SysFunction : Entity<string>, ISoftDelete
    {
        [MaxLength(50)]
        public virtual string FuncCode { get; set; }

        [MaxLength(100)]
        public virtual string FuncName { get; set; }

        [MaxLength(200)]
        public virtual string Description { get; set; }

        public virtual string ParentId { get; set; }

        public virtual SysFunction Parent { get; set; }

        public virtual List<SysFunction> Children { get; set; }

        public virtual bool HasMenu { get; set; }

        public virtual bool IsLeaf { get; set; }

        /// <summary>
        /// Through ISoftDelete, ABP filters rows with IsDeleted true out of queries and turns
        /// deletes into flag updates.
        /// </summary>
        public virtual bool IsDeleted { get; set; }
    }

    /// <summary>
    /// 菜单
    /// </summary>
    [Table("Sys_Menus")]
    public class SysMenus : Entity<string>
    {
        [MaxLength(100)]
        public virtual string Name { get; set; }

        [MaxLength(100)]
        public virtual string DisplayName { get; set; }

        public virtual string Icon { get; set; }

        public virtual string Url { get; set; }

        public virtual string Path { get; set; }

        public virtual string Param { get; set; }

        public virtual string Target { get; set; }

        public virtual string ParentId { get; set; }

        public virtual string FuncId { get; set; }

        public virtual bool IsEnabled { get; set; }

        public virtual bool IsVisible { get; set; }

        public virtual ICollection<SysMenus> Children { get; set; }
    }

    /// <summary>
    /// 权限设置（角色或用户），表 Sys_Permissions
    /// </summary>
    [Table("Sys_Permissions")]
    public abstract class PermissionSetting : Abp.Domain.Entities.Auditing.CreationAuditedEntity<System.Guid>
    {
        /// <summary>
        /// Required, at most 128 characters; PermissionChecker compares this value directly with
        /// the requested permission name.
        /// </summary>
        [Required]
        [MaxLength(128)]
        public virtual string FuncId { get; set; }

        /// <summary>
        /// New settings default to granted; only rows with IsGranted true enter PermissionChecker's
        /// role permission cache.
        /// </summary>
        public virtual bool IsGranted { get; set; } = true;
    }

    /// <summary>
    /// 授权信息
    /// </summary>
    public class PermissionGrantInfo
    {
        public string FuncId { get; private set; }

        public bool IsGranted { get; private set; }

        /// <summary>
        /// Private setters keep the pair unchanged after construction.
        /// </summary>
        public PermissionGrantInfo(string funcId, bool isGranted)
        {
            FuncId = funcId;
            IsGranted = isGranted;
        }
    }
}
