/*
 * Maps one node of a handover order to table TM_HandoverNodes, holding its name, order number,
 * transfer type and handover state. It links the node to its parent Handover and to the
 * HandoverNodesTransData shipment rows recorded at it. FullAuditedEntity<Guid> supplies the Guid
 * Id, the audit fields and soft deletion.
 */
using System;
using System.Collections.Generic;
using Abp.AutoMapper;
using Abp.Domain.Entities.Auditing;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace DALREREL.TORNEVEL.TM.Domain.Entities
{
    /// <summary>
    /// 节点交派单列表
    /// </summary>
    [Table("TM_HandoverNodes")]
    public class HandoverNodes : FullAuditedEntity<Guid>
    {
        /// <summary>
        ///交派单标识
        /// </summary>
        [Required]
        public virtual Guid HandoverId { get; set; }
        /// <summary>
        /// EF Core pairs this with HandoverId by naming convention; it is null unless loaded or
        /// assigned.
        /// </summary>
        public virtual Handover Handover { get; set; }
        /// <summary>
        /// 运输节点标识
        /// </summary>
        public virtual Guid? PlanNodeSubId { get; set; }
        /// <summary>
        /// 节点名称
        /// </summary>
        public virtual string NodesName { get; set; }

        /// <summary>
        /// 节点编号
        /// </summary>
        [Required]
        public virtual int NodeIndex { get; set; }

        /// <summary>
        /// 转运类别
        /// </summary>
        public virtual int? TransType { get; set; }

        /// <summary>
        /// 交接状态
        /// </summary>
        [Required]
        public virtual int NodeState { get; set; }
        /// <summary>
        /// 状态说明
        /// </summary>
        [MaxLength(50)]
        public virtual string StateExplain { get; set; }
        /// <summary>
        /// Shipment rows whose HandoverNodes navigation points back here. The list is not created
        /// in this class, so it is null until EF Core loads it or code assigns one.
        /// </summary>
        public virtual IList<HandoverNodesTransData> HandoverNodesTransDatas { get; set; }
    }

}
