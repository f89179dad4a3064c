/*
 * Maps one node of a plan's route to TM_PlanNodes, holding its type, order, assignment state and
 * handover flag. It links the node to the owning Plan, to the PlanRoute and to the PlanNodesSub
 * segments under it. Clone uses MemberwiseClone, which makes a shallow copy. The copy keeps the
 * same Id and shares the Plan, PlanRoute and PlanNodesSubs references with the original. A clone
 * meant to become a new row needs a new Id before it is added to the context.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;
using DALREREL.TORNEVEL.Entities;

namespace DALREREL.TORNEVEL.TM.Domain.Entities
{
    /// <summary>
    /// 【物资调度】-【基础数据维护】-【计划节点表】
    /// </summary>
    [Table("TM_PlanNodes")]
    public class PlanNodes : FullAuditedEntity<Guid>, ICloneable
    {
        /// <summary>
        /// 计划标识值
        /// </summary>
        [Required]
        public virtual Guid PlanId { get; set; }
        /// <summary>
        /// Paired with PlanId by EF Core's naming convention; null unless loaded or assigned.
        /// </summary>
        public virtual Plan Plan { get; set; }
        /// <summary>
        /// 计划运输路线标识值
        /// </summary>
        public virtual Guid PlanRouteId { get; set; }

        /// <summary>
        /// Paired with PlanRouteId by convention. Because PlanRouteId is a non-nullable Guid, the
        /// relationship is required, and every node must reference a route.
        /// </summary>
        public virtual PlanRoute PlanRoute { get; set; }

        /// <summary>
        /// 其他计划运输路线标识值[多个‘,’连接，顶级计划专用]
        /// </summary>
        [Column(TypeName = "varchar(200)")]
        public virtual string OtherRouteIds { get; set; }

        /// <summary>
        /// 节点类型（0：收货方，1：发货方，2：中转站，3：带板）
        /// </summary>
        [Required]
        public virtual int NodeType { get; set; }

        /// <summary>
        /// 节点顺序号
        /// </summary>
        [Required]
        public virtual int NodeIndex { get; set; }

        /// <summary>
        /// 节点名称
        /// </summary>
        [MaxLength(20)]
        public virtual string NodeName { get; set; }

        /// <summary>
        /// 节点状态
        /// 1，初始生成节点
        /// 2，被指定为首节点（...还有后续运输节点）
        /// 3，被部分指定为首节点（...还有后续运输节点）
        /// 4，被指定为中间节点(...还有后续运输节点)
        /// 5，被部分指定为中间节点(...还有后续运输节点)
        /// 6，被指定为首节点且被指定为终节点
        /// 7，被指定为中间节点且被指定为终节点
        /// 8，暂留空
        /// 9，被部分指定为终节点
        /// </summary>
        [Required]
        public virtual int NodeState { get; set; }

        /// <summary>
        /// 是否已经交接（true已经完成交接、false未完成交接）
        /// </summary>
        [Required]
        public virtual bool IsHandover { get; set; }

        /// <summary>
        /// Has no annotation and is kept separate from NodeIndex. As a plain int, it is 0 unless
        /// set.
        /// </summary>
        public virtual int OrderNum { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Column(TypeName = "varchar(100)")]
        public virtual string Remark { get; set; }

        /// <summary>
        /// Segments under this node. The list is not created here, so it is null until loaded or
        /// assigned, and a Clone shares this same list instance.
        /// </summary>
        public virtual IList<PlanNodesSub> PlanNodesSubs { get; set; }

        #region 克隆方法
        /// <summary>
        /// 克隆方法
        /// </summary>
        public object Clone()
        {
            // 直接调用基类的克隆方法
            return this.MemberwiseClone();
        }
        #endregion
    }
}
