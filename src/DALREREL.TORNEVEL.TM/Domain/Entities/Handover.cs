using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DALREREL.TORNEVEL.Entities;

namespace DALREREL.TORNEVEL.TM.Domain.Entities
{
    /// <summary>
    /// 交货单
    /// </summary>
    [Table("TM_Handover")]
    public class Handover : DALRERELFullAuditedEntity<Guid>
    {
        /// <summary>
        /// 计划id
        /// </summary>
        public virtual Guid? PlanId { get; set; }

        /// <summary>
        /// 计划节点id
        /// </summary>
        public virtual Guid? PlanNodeId { get; set; }

        /// <summary>
        /// 交货单编号
        /// </summary>
        [Column(TypeName = "varchar(20)")]
        public virtual string HandoverCode { get; set; }

        /// <summary>
        /// 合同Id
        /// </summary>
        public virtual Guid? ContractId { get; set; }

        /// <summary>
        /// 合同名称
        /// </summary>
        [Column(TypeName = "nvarchar(50)")]
        public virtual string ContractName { get; set; }

        /// <summary>
        /// 合同编号
        /// </summary>
        [Column(TypeName = "varchar(50)")]
        public virtual string ContractNo { get; set; }

        /// <summary>
        /// 业务类型 1-采购 2-销售
        /// </summary>
        public virtual int BusinessType { get; set; }

        /// <summary>
        /// 供应部门id
        /// </summary>
        public virtual Guid? SuppDeptId { get; set; }

        /// <summary>
        /// 供方客商
        /// </summary>
        [Required]
        public virtual Guid? SuppCustomerId { get; set; }

        /// <summary>
        /// 供方客商 名称
        /// </summary>
        [Column(TypeName = "nvarchar(50)")]
        public virtual string SuppDeptName { get; set; }

        /// <summary>
        /// 需求部门
        /// </summary>
        public virtual Guid? DemanderDeptId { get; set; }

        /// <summary>
        /// 需方客商
        /// </summary>
        public virtual Guid? DemanderCustomerId { get; set; }

        /// <summary>
        /// 需方客商 名称
        /// </summary>
        [Required]
        [Column(TypeName = "nvarchar(50)")]
        public virtual string DemanderDeptName { get; set; }

        /// <summary>
        /// 产品Id
        /// </summary>
        [Required]
        public virtual Guid ProductId { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        [Required]
        [MaxLength(20)]
        public virtual string ProductName { get; set; }

        /// <summary>
        /// 交货数量
        /// </summary>
        [Required]
        public virtual decimal PlanAmount { get; set; }

        /// <summary>
        /// 交货单位
        /// </summary>
        [Required]
        [MaxLength(10)]
        public virtual string Unit { get; set; }

        /// <summary>
        /// 交货方式 1-现场交货 2-异地交货 3-上门提货 4-客商提货
        /// </summary>
        [Required]
        [Column(TypeName = "varchar(20)")]
        public virtual string HandoverType { get; set; }

        /// <summary>
        /// 交货地点id
        /// </summary>
        public virtual Guid? HandoverPlaceId { get; set; }

        /// <summary>
        /// 交货地点名称
        /// </summary>
        [MaxLength(20)]
        public virtual string HandoverPlaceName { get; set; }

        /// <summary>
        /// 交货地点地址
        /// </summary>
        [Required]
        [MaxLength(100)]
        public virtual string HandoverPlaceAddr { get; set; }

        /// <summary>
        /// 交货单状态 1-运输中 2-确认交货数据 3-确认付款条件 4-交接完成 0-取消
        /// </summary>
        [Required]
        public virtual int HandoverState { get; set; }

        /// <summary>
        /// 交货单状态文字
        /// </summary>
        [MaxLength(50)]
        public virtual string StateExplain { get; set; }
        /// <summary>
        /// 收发类型0-无1-收2-发
        /// </summary>
        public virtual int? RecOrSend { get; set; }

        /// <summary>
        /// 仓库Id(发货仓库)
        /// </summary>
        public virtual Guid? WHId { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        [MaxLength(20)]
        public virtual string SubName { get; set; }

        /// <summary>
        /// 发货地址
        /// </summary>
        [MaxLength(100)]
        public virtual string SendAddress { get; set; }

        /// <summary>
        /// 是否申请仓储
        /// </summary>
        [Required]
        public virtual bool IsApply { get; set; }

        /// <summary>
        /// 计划发货量
        /// </summary>
        public virtual decimal? PlanSendAmount { get; set; }

        /// <summary>
        /// 发货时间
        /// </summary>
        public virtual DateTime? SendTime { get; set; }

        /// <summary>
        /// 发货人姓名
        /// </summary>
        [MaxLength(10)]
        public virtual string SendPerson { get; set; }

        /// <summary>
        /// 发货人联系方式
        /// </summary>
        [Column(TypeName = "varchar(20)")]
        public virtual string SendPersonTel { get; set; }

        /// <summary>
        /// 发货单位
        /// </summary>
        [Column(TypeName = "nvarchar(10)")]
        public virtual string SendUnit { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Column(TypeName = "nvarchar(100)")]
        public virtual string Remark { get; set; }

        /// <summary>
        /// 结点记录
        /// </summary>
        public virtual List<HandoverNodes> HandoverNodes { get; set; }

    }
}
