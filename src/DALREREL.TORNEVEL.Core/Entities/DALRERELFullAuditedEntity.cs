/*
 * Declares two interfaces for a nullable creating-organization id and a nullable
 * creating-department id. It also declares an abstract fully audited base that implements both, so
 * every derived document has both columns. AddQueryWhere filters on these property names.
 */
using Abp.Domain.Entities.Auditing;
using System;

namespace DALREREL.TORNEVEL.Entities
{
    /// <summary>
    /// 带创建机构的审计实体
    /// </summary>
    public interface ICreateOrgDto
    {
        Guid? CreateOrgId { get; set; }
    }

    /// <summary>
    /// 带创建部门的实体
    /// </summary>
    public interface ICreateDept
    {
        Guid? CreateDeptId { get; set; }
    }

    /// <summary>
    /// 业务单据基类：审计字段，创建机构与创建部门（保存时由当前会话填写）
    /// </summary>
    public abstract class DALRERELFullAuditedEntity<TKey> : FullAuditedEntity<TKey>, ICreateOrgDto, ICreateDept
    {
        public virtual Guid? CreateOrgId { get; set; }

        public virtual Guid? CreateDeptId { get; set; }
    }
}
