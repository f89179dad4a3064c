using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;

namespace DALREREL.TORNEVEL.TM.Domain.Entities
{
    /// <summary>
    /// 计划节点分段：【物资调度】-【基础数据维护】-【计划节点分段表】
    /// </summary>
    [Table("TM_PlanNodesSub")]
    public class PlanNodesSub : FullAuditedEntity<Guid>
    {
        /// <summary>
        /// 节点分段编码
        /// </summary>
        [Column(TypeName = "varchar(20)")]
        public virtual string SubCode { get; set; }

        /// <summary>
        /// 节点分段名称
        /// </summary>
        [MaxLength(20)]
        public virtual string SubName { get; set; }

        /// <summary>
        /// 节点分段顺序号
        /// </summary>
        public virtual int? SubIndex { get; set; }

        /// <summary>
        /// 计划标识值
        /// </summary>
        [Required]
        public virtual Guid PlanId { get; set; }

        /// <summary>
        /// Navigation for PlanId, matched by the Plan plus Id naming convention. The segment stores
        /// PlanId itself, so the plan can be queried without joining through PlanNode.
        /// </summary>
        public virtual Plan Plan { get; set; }

        /// <summary>
        /// 计划节点标识值
        /// </summary>
        [Required]
        public virtual Guid NodeId { get; set; }

        /// <summary>
        /// For this navigation EF conventions look for PlanNodeId or PlanNodesId, not NodeId, so
        /// pairing it with NodeId depends on model configuration. It is the inverse of
        /// PlanNodes.PlanNodesSubs. In the fields below, nullable amounts, times and states mean
        /// "not entered", which is distinct from zero. RealSendAmount and RealRecAmount stay null
        /// until filled. The non-nullable IsApply, NodeState and ConfirmState default to false or 0
        /// when unset. SendRadius and RecRadius are in metres. The S1–S4 and R1–R4 lines on
        /// SendTime and RecTime describe stages in text only. The columns hold just a date and
        /// time, not a stage code.
        /// </summary>
        public virtual PlanNodes PlanNode { get; set; }

        /// <summary>
        /// 货运合同的标识值
        /// </summary>
        public virtual Guid? TContractId { get; set; }

        /// <summary>
        /// 转运类型
        /// </summary>
        public virtual int? TransType { get; set; }

        /// <summary>
        /// 承运方组织标识值
        /// </summary>
        public virtual Guid? CarrierOrgId { get; set; }

        /// <summary>
        /// 承运方组织名称
        /// </summary>
        [MaxLength(128)]
        public virtual string Carrier { get; set; }

        /// <summary>
        /// 发运方组织标识值
        /// </summary>
        public virtual Guid? ConsignorOrgId { get; set; }

        /// <summary>
        /// 发运方组织名称
        /// </summary>
        [MaxLength(128)]
        public virtual string Consignor { get; set; }
        /// <summary>
        /// 计划发运量(调出调入量)
        /// </summary>
        public virtual decimal? PlanSendAmount { get; set; }

        /// <summary>
        /// 计划到货量(中转站用到)
        /// </summary>
        public virtual decimal? PlanRecAmount { get; set; }

        /// <summary>
        /// 计划计量单位
        /// </summary>
        [MaxLength(10)]
        public virtual string Unit { get; set; }

        /// <summary>
        /// 损耗率
        /// </summary>
        public virtual decimal? LossRate { get; set; }

        /// <summary>
        /// 车皮辆数(根据调度员填写的车号数来)
        /// </summary>
        public virtual int? TrainCarriageCount { get; set; }

        /// <summary>
        /// 载重吨数
        /// </summary>
        public virtual decimal? TrainLoadWeight { get; set; }

        #region 运输节点-发送方
        /// <summary>
        /// 发送方地址
        /// </summary>
        [MaxLength(200)]
        public virtual string SendAddress { get; set; }

        /// <summary>
        /// 发送方坐标
        /// </summary>
        [Column(TypeName = "varchar(200)")]
        public virtual string SendCoordinate { get; set; }
        /// <summary>
        /// 发送方距离(单位m)
        /// </summary>
        public virtual int? SendRadius { get; set; }

        /// <summary>
        /// 计划发货时间
        /// S1:调出卸车，计划○○运出；
        /// S2：中转站验收，确认装车完毕、封签关闭后，计划○○运出；
        /// S3：调入验收，确认装车完毕、封签关闭后，计划○○运出；
        /// S4：调出调入验收，确认装车完毕、封签关闭后，计划○○运出；
        /// </summary>
        public virtual DateTime? SendTime { get; set; }
        #endregion

        #region 运输节点-接收方
        /// <summary>
        /// 接收方地址
        /// </summary>
        [MaxLength(200)]
        public virtual string RecAddress { get; set; }
        /// <summary>
        /// 接收方坐标
        /// </summary>
        [Column(TypeName = "varchar(200)")]
        public virtual string RecCoordinate { get; set; }
        /// <summary>
        /// 接收方距离(单位m)
        /// </summary>
        public virtual int? RecRadius { get; set; }

        /// <summary>
        /// 计划接收时间
        /// R1:调出调入验收，计划○○到达(可否确认附件)；
        /// R2：调入验收，确认装卸车完毕、计划○○到达，工单结束；
        /// R3：调入卸车完毕、计划○○到达，工单结束；
        /// R4：调出装车完毕，计划○○到达；
        /// </summary>
        public virtual DateTime? RecTime { get; set; }
        #endregion

        /// <summary>
        /// 发送方联系人姓名
        /// </summary>
        [MaxLength(10)]
        public virtual string SendPerson { get; set; }

        /// <summary>
        /// 发送方联系人电话
        /// </summary>
        [Column(TypeName = "varchar(20)")]
        public virtual string SendPersonTel { get; set; }

        /// <summary>
        /// 接收方联系人姓名
        /// </summary>
        [MaxLength(10)]
        public virtual string RecPerson { get; set; }

        /// <summary>
        /// 接收方联系人电话
        /// </summary>
        [Column(TypeName = "varchar(20)")]
        public virtual string RecPersonTel { get; set; }

        /// <summary>
        /// 交接量(发货方货运代替发货方填写)
        /// </summary>
        public virtual decimal? RealSendAmount { get; set; }

        /// <summary>
        /// 库存类型
        /// </summary>
        public virtual int? WHType { get; set; }

        /// <summary>
        /// 仓库标识值【WH_WareHouse】
        /// </summary>
        public virtual Guid? WHId { get; set; }

        /// <summary>
        /// 是否申请整车发运
        /// </summary>
        public virtual bool IsApply { get; set; }

        /// <summary>
        /// 实际到货量
        /// </summary>
        public virtual decimal? RealRecAmount { get; set; }

        /// <summary>
        /// 发运方确认状态
        /// </summary>
        public virtual int? SendState { get; set; }

        /// <summary>
        /// 接收方确认状态
        /// </summary>
        public virtual int? RecState { get; set; }

        /// <summary>
        /// 节点状态
        /// </summary>
        [Required]
        public virtual int NodeState { get; set; }

        /// <summary>
        ///确认状态(新增加的 2018/6/5)
        ///1、发货方、收货方、中转站确认状态；
        ///2、仅调度中心需要处理
        /// </summary>
        public virtual int ConfirmState { get; set; }

        /// <summary>
        /// 状态说明
        /// </summary>
        [MaxLength(50)]
        public virtual string StateExplain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Column(TypeName = "varchar(100)")]
        public virtual string Remark { get; set; }
    }
}
