using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DALREREL.TORNEVEL.Entities;

namespace DALREREL.TORNEVEL.TM.Domain.Entities
{
    /// <summary>
    /// 计划节点代理：【物资调度】-【基础数据维护】-【计划节点代理表】
    /// </summary>
    [Table("TM_PlanNodesAgent")]
    public class PlanNodesAgent : DALRERELFullAuditedEntity<Guid>
    {
        /// <summary>
        /// 计划标识值
        /// </summary>
        [Required]
        public virtual Guid PlanId { get; set; }

        /// <summary>
        /// Navigation for PlanId, matched by the Plan plus Id naming convention. Unlike the other
        /// plan entities, this one derives from DALRERELFullAuditedEntity.
        /// </summary>
        public virtual Plan Plan { get; set; }

        /// <summary>
        /// 计划节点标识值
        /// </summary>
        [Required]
        public virtual Guid NodeId { get; set; }

        /// <summary>
        /// For this navigation EF conventions look for PlanNodeId or PlanNodesId, not NodeId.
        /// Pairing it with NodeId therefore depends on model configuration. Renaming either side
        /// changes what the conventions find.
        /// </summary>
        public virtual PlanNodes PlanNode { get; set; }

        /// <summary>
        /// 计划运输节点标识值
        /// </summary>
        [Required]
        public virtual Guid NodeSubId { get; set; }

        /// <summary>
        /// NodeSubId matches neither PlanNodesSubId nor the navigation name plus Id, so this
        /// pairing also depends on configuration. The [NotMapped] fields below are never saved.
        /// They are null after a load until code fills them.
        /// </summary>
        public virtual PlanNodesSub PlanNodesSub { get; set; }
        /// <summary>
        /// 业务流转节点类型（10-调出 11-调出转中转 20-调入转中转 21-调入 30-调出调入转中转）
        /// </summary>
        [Required]
        [Column(TypeName = "varchar(20)")]
        public virtual string BusinessTypes { get; set; }

        /// <summary>
        /// 业务流转节点内容
        /// </summary>
        [Required]
        [Column(TypeName = "nvarchar(50)")]
        public virtual string BusinessContent { get; set; }

        /// <summary>
        /// 代理方类型（1-收货方代理，2-发货方代理）
        /// </summary>
        [Required]
        public virtual int AgentType { get; set; }

        /// <summary>
        /// 标识值
        /// </summary>
        public virtual Guid? AgentOrgId { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public virtual string AgentOrgName { get; set; }
        /// <summary>
        /// 代理人标识值
        /// </summary>
        public virtual long? AgentUserId { get; set; }

        /// <summary>
        /// 代理人姓名
        /// </summary>
        [Column(TypeName = "nvarchar(64)")]
        public virtual string AgentUserName { get; set; }

        /// <summary>
        /// 代理人电话
        /// </summary>
        [Column(TypeName = "nvarchar(32)")]
        public virtual string AgentUserTel { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        [Required]
        public virtual int AgentState { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Column(TypeName = "varchar(100)")]
        public virtual string Remark { get; set; }

        #region 非数据库属性
        /// <summary>
        /// 计划编号（非数据库字段）
        /// </summary>
        [NotMapped]
        public virtual string PlanCode { get; set; }

        /// <summary>
        /// 运输节点名称（非数据库字段）
        /// </summary>
        [NotMapped]
        public virtual string NodeName { get; set; }

        /// <summary>
        /// 运输节点-分段
        /// </summary>
        [NotMapped]
        public virtual string SubName { get; set; }
        #endregion
    }
}
