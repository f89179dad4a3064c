/*
 * Entity for one named setting value in Sys_Settings, with audit fields and a Guid key; the scope
 * comes from which of OrgId and UserId are filled.
 */
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DALREREL.TORNEVEL.Configuration
{
    /// <summary>
    /// 参数设置：应用程序（OrgId、UserId为空）、机构或用户级别
    /// </summary>
    [Table("Sys_Settings")]
    public class Setting : AuditedEntity<Guid>
    {
        public virtual int? TenantId { get; set; }

        public virtual Guid? OrgId { get; set; }

        public virtual long? UserId { get; set; }

        [Required]
        [MaxLength(256)]
        public virtual string Name { get; set; }

        public virtual string Value { get; set; }

        /// <summary>
        /// 0 本级，1 机构继承，2 用户继承
        /// </summary>
        public virtual int Inheritable { get; set; }

        public Setting()
        {
        }

        /// <summary>
        /// Sets tenant, user, name and value only; OrgId stays null and Inheritable stays 0.
        /// </summary>
        public Setting(int? tenantId, long? userId, string name, string value)
        {
            TenantId = tenantId;
            UserId = userId;
            Name = name;
            Value = value;
        }
    }
}
