using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using DALREREL.TORNEVEL.Authorization.Users;
using System;

namespace DALREREL.TORNEVEL.Admin.Dtos
{
    /// <summary>
    /// AutoMapFrom only: this DTO is built from SysUser, and this attribute gives no mapping back
    /// to SysUser.
    /// </summary>
    [AutoMapFrom(typeof(SysUser))]
    public class UserDto : EntityDto<long>
    {
        /// <summary>
        /// 员工工号
        /// </summary>
        public virtual string UserCode { get; set; }

        /// <summary>
        /// 用户名称
        /// </summary>
        public string UserName { get; set; }

        public string AliasName { get; set; }

        /// <summary>
        /// 登录名
        /// </summary>
        public string LoginName { get; set; }

        /// <summary>
        /// 登录密码
        /// </summary>
        public string LoginPassword { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        public string HeadPortrait { get; set; }

        /// <summary>
        /// 性别；1、男；2、女；2019-08-06
        /// </summary>
        public virtual int Sex { get; set; }
        public string EmailAddress { get; set; }

        /// <summary>
        /// 手机号码
        /// </summary>
        public virtual string PhoneNumber { get; set; }

        /// <summary>
        /// IsAdmin and IsMainAccount are separate flags, and neither sets the other here.
        /// </summary>
        public bool IsAdmin { get; set; }

        /// <summary>
        /// 是否主账号
        /// </summary>
        public virtual bool IsMainAccount { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public virtual string Remark { get; set; }
        /// <summary>
        /// Nullable, so it holds null when no login time is recorded.
        /// </summary>
        public DateTime? LastLoginTime { get; set; }
        /// <summary>
        /// Role Ids are long values here, while RoleDto keys are strings, so matching them needs a
        /// conversion.
        /// </summary>
        public long[] Roles { get; set; }
    }
}
