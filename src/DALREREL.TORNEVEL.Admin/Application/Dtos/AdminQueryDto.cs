/*
 * Holds the data shapes for the admin side. AdminQueryDto adds filter fields to
 * RequestQueryBaseDto, and the other DTOs copy to or from domain entities through ABP AutoMapper
 * attributes. AutoMap maps both ways, AutoMapFrom maps only from the entity to the DTO, and
 * AutoMapTo maps only from the DTO to the entity. So which attribute a DTO carries decides whether
 * ObjectMapper can read it from an entity, write it back, or both.
 */
using DALREREL.TORNEVEL.Authorization.Roles;
using System;
using DALREREL.TORNEVEL.Authorization.Users;
using DALREREL.TORNEVEL.Core.Dto;
using Abp.Application.Services.Dto;
using DALREREL.TORNEVEL.Organizations;
using DALREREL.TORNEVEL.Departments;
using Abp.AutoMapper;
using Abp.Domain.Entities;
using Abp.Notifications;
using System.ComponentModel.DataAnnotations;

namespace DALREREL.TORNEVEL.Admin.Application.Dtos
{
    /// <summary>
    /// 管理端查询 Dto。
    /// </summary>
    public class AdminQueryDto : RequestQueryBaseDto
    {
        /// <summary>
        /// 查询类型
        /// </summary>
        public string TypeId { get; set; }

        /// <summary>
        /// 组织Id
        /// </summary>        
        public Guid? OrgId { get; set; }

        /// <summary>
        /// 非组织ID
        /// </summary>
        public Guid? NotDeptId { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>        
        public bool? IsEnabled { get; set; }

        /// <summary>
        /// 角色Id
        /// </summary>
        public string RoleId { get; set; }

        /// <summary>
        /// 类型:用于管理端类型查询
        /// </summary>
        public int IsSys { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int? State { get; set; }

        /// <summary>
        /// 平台数据
        /// </summary>
        public bool? IsPlatform { get; set; }

        /// <summary>
        /// 未经批定的
        /// </summary>
        public bool? IsAdd { get; set; }

        /// <summary>
        /// 模块
        /// </summary>
        public string Module { get; set; }

        /// <summary>
        /// 本人是否可见
        /// </summary>
        public bool? IsSelf { get; set; }

        /// <summary>
        /// 查询时间
        /// </summary>
        [DisplayFormat(DataFormatString = "yyyy-MM-dd HH:mm:ss ")]
        public DateTime? QueryTime { get; set; }
    }
}

namespace DALREREL.TORNEVEL.Admin.Application.Dtos
{
    /// <summary>
    /// Declares no members and is internal, so it is visible only inside this assembly.
    /// </summary>
    internal class CustomerAssociatedDto
    {
    }
}

namespace DALREREL.TORNEVEL.Admin.Application.Dtos
{
    /// <summary>
    /// Maps both ways with OrganizationType, and the Id comes from EntityDto&lt;string&gt; as a
    /// string key. The names TypeName, RoleId and Remark must match the entity for the mapping to
    /// copy them.
    /// </summary>
    [AutoMap(typeof(OrganizationType))]
    public class OrgInfoTypeDto : EntityDto<string>
    {
        /// <summary>
        /// 类型名称
        /// </summary>	
        public string TypeName { get; set; }

        /// <summary>
        /// 角色Id
        /// </summary>	
        public string RoleId { get; set; }

        /// <summary>
        /// 备注
        /// </summary>	
        public string Remark { get; set; }
    }
}

namespace DALREREL.TORNEVEL.Admin.Application.Dtos
{
    /// <summary>
    /// Maps only from RolePermissionSetting to this DTO. RoleId is a long here, while AdminQueryDto
    /// and OrgInfoTypeDto carry RoleId as a string.
    /// </summary>
    [AutoMapFrom(typeof(RolePermissionSetting))]
    public class RolePermissionDto : EntityDto<string>
    {
        /// <summary>
        /// 菜单Id
        /// </summary>
        public virtual string FuncId { get; set; }

        /// <summary>
        /// 授权状态
        /// </summary>
        public virtual bool IsGranted { get; set; }

        /// <summary>
        /// 角色Id
        /// </summary>
        public virtual long RoleId { get; set; }
    }
}

namespace DALREREL.TORNEVEL.Admin.Application.Dtos
{
    /// <summary>
    /// Maps only from this DTO to TenantNotificationInfo, and the key is a Guid.
    /// </summary>
    [AutoMapTo(typeof(TenantNotificationInfo))]
    public class TenantNotificationDto : EntityDto<Guid>
    {
        /// <summary>
        /// Nullable. In ABP's multi-tenancy a null tenant id stands for the host side.
        /// </summary>
        public int? TenantId { get; set; }

        public string NotificationName { get; set; }

        /// <summary>
        /// Data is kept as a string, and DataTypeName below names the type it is read back into.
        /// </summary>
        public string Data { get; set; }

        public string DataTypeName { get; set; }

        /// <summary>
        /// EntityTypeName, EntityTypeAssemblyQualifiedName and EntityId together name the entity
        /// the notification is about. All three are strings and may be null when no entity is
        /// attached.
        /// </summary>
        public string EntityTypeName { get; set; }

        public string EntityTypeAssemblyQualifiedName { get; set; }

        public string EntityId { get; set; }

        /// <summary>
        /// Uses ABP's NotificationSeverity enum.
        /// </summary>
        public NotificationSeverity Severity { get; set; }

        /// <summary>
        /// The format shows only the date, while QueryTime on AdminQueryDto shows the time as well.
        /// </summary>
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public virtual DateTime CreationTime { get; set; }
    }
}

namespace DALREREL.TORNEVEL.Admin.Application.Dtos
{
    /// <summary>
    /// The mapping only targets SysUser. UserAppService.UpdatePwd reads OldPassword and NewPassword
    /// directly and does not map this DTO onto the user.
    /// </summary>
    [AutoMapTo(typeof(SysUser))]
    public class UpdatePwdDto : EntityDto<long>
    {
        /// <summary>
        /// 原密码
        /// </summary>
        public string OldPassword { get; set; }
        /// <summary>
        /// 新密码
        /// </summary>
        public string NewPassword { get; set; }
    }
}

namespace DALREREL.TORNEVEL.Admin.Application.Dtos
{
    /// <summary>
    /// Maps both ways with UserDepartment and carries the audit fields from
    /// CreationAuditedEntityDto. Implementing ISoftDelete gives it the IsDeleted flag. The User
    /// property holds the SysUser entity itself, not a DTO.
    /// </summary>
    [AutoMap(typeof(UserDepartment))]
    public class UserDepartmentDto : CreationAuditedEntityDto<Guid>, ISoftDelete
    {
        /// <summary>
        /// 用户Id
        /// </summary>
        public virtual long UserId { get; set; }

        /// <summary>
        /// 用户
        /// </summary>
        public virtual SysUser User { get; set; }

        /// <summary>
        /// 部门Id
        /// </summary>
        public virtual Guid DepartmentId { get; set; }

        /// <summary>
        /// 组织Id
        /// </summary>
        public virtual Guid OrgId { get; set; }

        /// <summary>
        /// 是否负责人
        /// </summary>
        public virtual bool IsLeader { get; set; }

        /// <summary>
        /// 是否主部门
        /// </summary>
        public virtual bool IsMain { get; set; }

        /// <summary>
        /// 是否删除
        /// </summary>
        public virtual bool IsDeleted { get; set; }
    }
}
