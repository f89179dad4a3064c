/*
 * Stores one operation log entry for a plan node in TM_PlanLog, keyed to the plan, the node and
 * optionally a transport segment. LogType holds the action code as a string of up to 10
 * characters. CreationAuditedEntity<Guid> gives entries only a creator and a creation time, with
 * no modification or soft-delete fields.
 */
using Abp.Domain.Entities.Auditing;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DALREREL.TORNEVEL.TM.Domain.Entities
{
    /// <summary>
    /// 【物资调度】-【基础数据维护】-【计划操作日志表】
    /// </summary>
    [Table("TM_PlanLog")]
    public class PlanLog : CreationAuditedEntity<Guid>
    {
        /// <summary>
        /// 计划标识值
        /// </summary>
        [Required]
        public virtual Guid PlanId { get; set; }

        /// <summary>
        /// Paired with PlanId by EF Core's naming convention.
        /// </summary>
        public virtual Plan Plan { get; set; }

        /// <summary>
        /// 计划节点标识值
        /// </summary>
        [Required]
        public virtual Guid NodeId { get; set; }

        /// <summary>
        /// EF Core conventions look for a key named PlanNodeId or PlanNodesId, not NodeId, for this
        /// navigation. Renaming either side can therefore change how the relationship is mapped
        /// unless it is configured explicitly.
        /// </summary>
        public virtual PlanNodes PlanNode { get; set; }

        /// <summary>
        /// 计划运输节点标识值
        /// </summary>
        public virtual Guid? NodeSubId { get; set; }

        /// <summary>
        /// Optional, like NodeSubId; null when the entry concerns the whole node.
        /// </summary>
        public virtual PlanNodesSub PlanNodesSub { get; set; }

        /// <summary>
        /// 1-节点发送方，2-节点接收方
        /// </summary>
        public virtual int? RecOrSend { get; set; }


        /// <summary>
        /// 操作类型（-1为驳回，1为申请，2为批准）
        /// </summary>
        [Required]
        [MaxLength(10)]
        public virtual string LogType { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [MaxLength(50)]
        public virtual string Remark { get; set; }
    }
}
