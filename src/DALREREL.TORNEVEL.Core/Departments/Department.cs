/*
 * Defines two persisted entities. Department is a fully audited row that carries a nullable OrgId
 * and a nullable ParentId. UserDepartment links a SysUser by UserId to a department and an
 * organization, with leader and main-department flags. UserDepartment is soft-deletable through
 * IsDeleted.
 */
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using DALREREL.TORNEVEL.Authorization.Users;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DALREREL.TORNEVEL.Departments
{
    /// <summary>
    /// 部门
    /// </summary>
    [Table("Sys_Department")]
    public class Department : FullAuditedEntity<Guid>
    {
        [MaxLength(50)]
        public virtual string DeptCode { get; set; }

        [MaxLength(100)]
        public virtual string DeptName { get; set; }

        [MaxLength(100)]
        public virtual string Spell { get; set; }

        public virtual string Remark { get; set; }

        public virtual Guid? OrgId { get; set; }

        public virtual Guid? ParentId { get; set; }

        /// <summary>
        /// The initializer sets true, so a department built without setting Enabled is saved as
        /// enabled.
        /// </summary>
        public virtual bool Enabled { get; set; } = true;
    }

    /// <summary>
    /// 部门成员
    /// </summary>
    [Table("Sys_UserDepartment")]
    public class UserDepartment : CreationAuditedEntity<Guid>, ISoftDelete
    {
        public virtual long UserId { get; set; }

        [ForeignKey("UserId")]
        public virtual SysUser User { get; set; }

        public virtual Guid DepartmentId { get; set; }

        public virtual Guid OrgId { get; set; }

        public virtual bool IsLeader { get; set; }

        public virtual bool IsMain { get; set; }

        public virtual bool IsDeleted { get; set; }
    }
}
