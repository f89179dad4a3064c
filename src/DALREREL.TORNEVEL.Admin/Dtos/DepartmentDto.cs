using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using DALREREL.TORNEVEL.Departments;
using System;

namespace DALREREL.TORNEVEL.Admin.Dtos
{
    /// <summary>
    /// AutoMapTo only maps into Department. Reading a Department back into this DTO needs another
    /// mapping. OrgId and ParentId are strings here. UserIds starts null, so check it before
    /// iterating.
    /// </summary>
    [AutoMapTo(typeof(Department))]
    public class DepartmentDto : FullAuditedEntityDto<Guid>
    {
        /// <summary>
        /// 部门编号
        /// </summary>
        public virtual string DeptCode { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public virtual string DeptName { get; set; }
        /// <summary>
        /// 简拼
        /// </summary>
        public virtual string Spell { get; set; }

        /// <summary>
        /// 组织结构
        /// </summary>
        public virtual string OrgId { get; set; }
        /// <summary>
        /// 上级部门
        /// </summary>
        public virtual string ParentId { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        public virtual bool Enabled { get; set; }

        /// <summary>
        /// Remark
        /// </summary>
        public virtual string Remark { get; set; }
        /// <summary>
        /// 用户Id集
        /// </summary>
        public long[] UserIds { get; set; }
    }
}
