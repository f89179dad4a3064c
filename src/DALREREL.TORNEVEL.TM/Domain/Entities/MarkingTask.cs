using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace DALREREL.TORNEVEL.TM.Domain.Entities
{
    /// <summary>
    /// Soft-deletable through ISoftDelete: ABP sets IsDeleted instead of removing the row and hides
    /// such rows from default queries. ABP fills CreationTime and CreatorUserId on insert. The Guid
    /// ids below have no navigations, so nothing here loads or constrains the referenced rows.
    /// </summary>
    [Table("TM_MarkingTask")]
    public class MarkingTask: Entity<Guid>,ICreationAudited, ISoftDelete
    {
        /// <summary>
        /// 代理主表标识值
        /// </summary>
        public virtual Guid AgentId { get; set; }
        /// <summary>
        /// 计划主表标识值
        /// </summary>
        public virtual Guid PlanId { get; set; }
        /// <summary>
        /// 计划节点标识值
        /// </summary>
        public virtual Guid NodeId { get; set; }
        /// <summary>
        /// 计划运输节点标识值
        /// </summary>
        public virtual Guid NodeSubId { get; set; }
        /// <summary>
        /// 发运节点标识值
        /// </summary>
        public virtual Guid? BeginSubId { get; set; }
        /// <summary>
        /// 收货节点标识值
        /// </summary>
        public virtual Guid? EndSubId { get; set; }
        /// <summary>
        /// 业务流转节点类型[10-调出 11-调出转中转 20-调入转中转 21-调入 30-调出调入转中转,]
        /// </summary>
        public virtual string BusinessTypes { get; set; }
        /// <summary>
        /// 路径类型  1-返回， 0-自己代理自己
        /// </summary>
        public virtual int RouteType { get; set; }
        /// <summary>
        /// 创建人标识值
        /// </summary>
        public  virtual long? CreatorUserId { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// 删除标记
        /// </summary>
        public virtual bool IsDeleted { get; set; }
    }
}
