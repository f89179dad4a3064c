using System.Collections.Generic;
using Abp.Application.Services.Dto;

namespace DALREREL.TORNEVEL.Admin.Application.Dtos
{
    /// <summary>
    /// 用户 Dto（新增、修改、查询共用）
    /// </summary>
    public class CreateUserDto : EntityDto<long>
    {
        /// <summary>
        /// 员工工号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 用户名称
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 登录名
        /// </summary>
        public string LoginName { get; set; }

        /// <summary>
        /// Email address. One DTO serves create, update and query, so any field here may be unset
        /// depending on the call. The entity key comes from EntityDto&lt;long&gt;, separately from
        /// UserId, and no format check is made in this type.
        /// </summary>
        public string EmailAddress { get; set; }

        /// <summary>
        /// 手机号码
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        public string HeadPortrait { get; set; }

        /// <summary>
        /// 性别；1、男；2、女
        /// </summary>
        public int Sex { get; set; }

        /// <summary>
        /// 性别名称
        /// </summary>
        public string SexStr { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// 用户Id
        /// </summary>
        public long? UserId { get; set; }

        /// <summary>
        /// 主部门Id
        /// </summary>
        public string DeptId { get; set; }

        /// <summary>
        /// 组织Id
        /// </summary>
        public string OrgId { get; set; }

        /// <summary>
        /// 组织名称
        /// </summary>
        public string OrgName { get; set; }

        /// <summary>
        /// 角色Id集
        /// </summary>
        public List<string> RoleIds { get; set; }
    }
}
