/*
 * Maps users to Sys_Users with their role links, organization links and personal permission
 * grants, and declares the store contract for those grants. Roles and organizations are reached
 * through SysUserRole and UserOrganizationUnit rows keyed by the user's long Id. Personal grants
 * are UserPermissionSetting rows, which derive from PermissionSetting and add UserId. Login reads
 * LoginName, EmailAddress, LoginPassword, the lockout fields, AccessFailedCount, IsActive and
 * Orgs; permission checks read the role links and personal grants.
 */
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using DALREREL.TORNEVEL.Authorization.Roles;
using DALREREL.TORNEVEL.Configuration;
using DALREREL.TORNEVEL.Organizations;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DALREREL.TORNEVEL.Authorization.Users
{
    /// <summary>
    /// 用户
    /// </summary>
    [Table("Sys_Users")]
    public class SysUser : FullAuditedEntity<long>
    {
        /// <summary>
        /// Required, at most 50 characters; login compares the entered name with this field or with
        /// EmailAddress.
        /// </summary>
        [Required]
        [MaxLength(50)]
        public virtual string LoginName { get; set; }

        /// <summary>
        /// Stored in hashed form and checked at login with PasswordOperator.VerifyHashedPassword.
        /// </summary>
        public virtual string LoginPassword { get; set; }

        [MaxLength(50)]
        public virtual string UserName { get; set; }

        [MaxLength(50)]
        public virtual string AliasName { get; set; }

        [MaxLength(50)]
        public virtual string UserCode { get; set; }

        [MaxLength(256)]
        public virtual string EmailAddress { get; set; }

        [MaxLength(32)]
        public virtual string PhoneNumber { get; set; }

        public virtual string HeadPortrait { get; set; }

        public virtual string DeviceId { get; set; }

        public virtual string Remark { get; set; }

        public virtual int Sex { get; set; }

        public virtual string AuthenticationSource { get; set; }

        public virtual string EmailConfirmationCode { get; set; }

        public virtual string PasswordResetCode { get; set; }

        public virtual string PhoneConfirmationCode { get; set; }

        /// <summary>
        /// Goes up by one for each wrong password and is reset to 0 by a successful login.
        /// </summary>
        public virtual int AccessFailedCount { get; set; }

        /// <summary>
        /// Checked at login after the password: false gives UserIsNotActive. Login does not check
        /// IsEnabled.
        /// </summary>
        public virtual bool IsActive { get; set; }

        public virtual bool IsEnabled { get; set; } = true;

        public virtual bool IsAdmin { get; set; }

        public virtual bool IsMainAccount { get; set; }

        public virtual bool IsEmailConfirmed { get; set; }

        public virtual bool IsPhoneConfirmed { get; set; }

        /// <summary>
        /// Login is blocked only when this is true and LockoutEndDateUtc is later than Clock.Now.
        /// </summary>
        public virtual bool IsLockoutEnabled { get; set; }

        public virtual DateTime? LastLoginTime { get; set; }

        public virtual DateTime? LockoutEndDateUtc { get; set; }

        [ForeignKey("UserId")]
        public virtual List<UserOrganizationUnit> Orgs { get; set; }

        [ForeignKey("UserId")]
        public virtual List<SysUserRole> Roles { get; set; }

        /// <summary>
        /// NotMapped, so these values are not stored through this entity.
        /// </summary>
        [NotMapped]
        public virtual ICollection<string> Tokens { get; set; }

        [ForeignKey("UserId")]
        public virtual ICollection<UserPermissionSetting> Permissions { get; set; }

        [ForeignKey("UserId")]
        public virtual ICollection<Setting> Settings { get; set; }
    }

    /// <summary>
    /// 用户角色
    /// </summary>
    [Table("Sys_UserRoles")]
    public class SysUserRole : CreationAuditedEntity<Guid>
    {
        public virtual long UserId { get; set; }

        /// <summary>
        /// String key matching SysRole.Id; PermissionChecker loads these for a user to find the
        /// functions granted to the user's roles.
        /// </summary>
        public virtual string RoleId { get; set; }

        public virtual SysUser User { get; set; }

        public virtual SysRole Role { get; set; }

        /// <summary>
        /// The parameterless constructor lets EF Core create instances when it loads rows.
        /// </summary>
        public SysUserRole()
        {
        }

        public SysUserRole(long userId, string roleId)
        {
            UserId = userId;
            RoleId = roleId;
        }
    }

    /// <summary>
    /// 用户所属机构
    /// </summary>
    [Table("Sys_UserOrganizationUnits")]
    public class UserOrganizationUnit : CreationAuditedEntity<Guid>
    {
        public virtual long UserId { get; set; }

        /// <summary>
        /// At login only the first of a user's links becomes the OrgId claim.
        /// </summary>
        public virtual Guid OrgId { get; set; }

        [MaxLength(50)]
        public virtual string OrgCode { get; set; }

        [ForeignKey("OrgId")]
        public virtual OrganizationUnit Org { get; set; }
    }

    /// <summary>
    /// 用户权限
    /// </summary>
    public class UserPermissionSetting : PermissionSetting
    {
        /// <summary>
        /// Personal grants, consulted by PermissionChecker only when none of the user's roles
        /// grants the permission.
        /// </summary>
        public virtual long UserId { get; set; }
    }

    /// <summary>
    /// 用户权限存储
    /// </summary>
    public interface IUserPermissionStore<in TUser> where TUser : class
    {
        System.Threading.Tasks.Task AddPermissionAsync(TUser user, PermissionGrantInfo permissionGrant);

        System.Threading.Tasks.Task RemovePermissionAsync(TUser user, PermissionGrantInfo permissionGrant);

        System.Threading.Tasks.Task<IList<PermissionGrantInfo>> GetPermissionsAsync(long userId);

        /// <summary>
        /// PermissionChecker calls this as its last step, with IsGranted true.
        /// </summary>
        System.Threading.Tasks.Task<bool> HasPermissionAsync(long userId, PermissionGrantInfo permissionGrant);

        System.Threading.Tasks.Task RemoveAllPermissionSettingsAsync(TUser user);
    }
}
